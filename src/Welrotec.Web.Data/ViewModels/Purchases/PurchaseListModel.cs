using System;
using System.ComponentModel.DataAnnotations;

namespace Welrotec.Web.Data.ViewModels.Purchases
{
    /// <summary>
    /// A purchase (a line of a purchase order) in the purchase lists.
    /// </summary>
    public class PurchaseListModel
    {
        [Key]
        public int PurchaseOrderDetailID { get; set; }

        public int PurchaseOrderID { get; set; }

        public string PurchaseOrderNo { get; set; }

        public DateTime? PurchaseOrderDate { get; set; }

        public int VendorID { get; set; }

        public string ItemDescription { get; set; }

        public string SKU { get; set; }

        public int Quantity { get; set; }

        public int TypeID { get; set; }

        /// <summary>
        /// The status of the purchase (PurchaseOrderDetailStatus).
        /// </summary>
        public int StatusID { get; set; }
    }
}
