using System;

namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// The purchase order of a purchase being edited.
    /// </summary>
    public class PurchaseOrderEditModel
    {
        public int PurchaseOrderID { get; set; }

        public bool IsReadOnly { get; set; }

        public string PurchaseOrderNumber { get; set; }

        public DateTime? PurchaseDate { get; set; }

        public string Supplier { get; set; }

        public int? SupplierID { get; set; }

        /// <summary>
        /// The number of lines of the purchase order.
        /// </summary>
        public int LineItemCount { get; set; }
    }
}
