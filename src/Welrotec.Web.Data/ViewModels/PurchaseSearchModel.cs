/*
 * Gives the purchase search one row per purchase order line, with its order's ID and number.
 */
using System.ComponentModel.DataAnnotations;

namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// A purchase offered by the purchase search.
    /// </summary>
    public class PurchaseSearchModel
    {
        /// <summary>
        /// The line's ID, not the order's, keys the row, so lines of one order stay distinct.
        /// </summary>
        [Key]
        public int PurchaseOrderDetailID { get; set; }

        public int PurchaseOrderID { get; set; }

        public string PurchaseOrderNo { get; set; }

        public string ItemDescription { get; set; }

        public int PurchaseOrderDetailTypeID { get; set; }
    }
}
