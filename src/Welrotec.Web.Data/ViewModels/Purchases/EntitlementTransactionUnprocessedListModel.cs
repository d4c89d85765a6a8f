using System.ComponentModel.DataAnnotations;

namespace Welrotec.Web.Data.ViewModels.Purchases
{
    /// <summary>
    /// A purchase whose entitlements have not all been processed into licences: pending, or deferred.
    /// </summary>
    public class EntitlementTransactionUnprocessedListModel
    {
        [Key]
        public int PurchaseOrderDetailID { get; set; }

        public string PurchaseOrderNo { get; set; }

        public string ItemDescription { get; set; }

        /// <summary>
        /// The entitlements of the purchase that no licence has taken yet.
        /// </summary>
        public int AvailableQuantity { get; set; }

        /// <summary>
        /// The licence recommended to take them, where one is.
        /// </summary>
        public int? RecommendedLicenseID { get; set; }

        public bool IsDeferred { get; set; }
    }
}
