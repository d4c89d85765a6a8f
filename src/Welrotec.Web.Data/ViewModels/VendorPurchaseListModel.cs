/*
 * Links a vendor, by ID, to one purchase order and its number.
 */
namespace Welrotec.Web.Data.ViewModels
{
    public class VendorPurchaseListModel
    {
        public int VendorID { get; set; }

        public int PurchaseOrderID { get; set; }

        public string PurchaseOrderNo { get; set; }
    }
}
