using System.ComponentModel.DataAnnotations;

namespace Welrotec.Web.Data.ViewModels.Purchases
{
    /// <summary>
    /// An entitlement transaction by which a purchase gave a licence entitlements.
    /// </summary>
    public class EntitlementTransactionProcessedListModel
    {
        [Key]
        public int EntitlementTransactionID { get; set; }

        public int PurchaseOrderDetailID { get; set; }

        public string ItemDescription { get; set; }

        public string SKU { get; set; }

        public int SoftwareLicenseID { get; set; }

        public string LicenseName { get; set; }

        public int Quantity { get; set; }
    }
}
