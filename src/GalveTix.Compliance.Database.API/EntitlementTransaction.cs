using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A change to the number of entitlements that a purchase gives a licence.
    /// </summary>
    public class EntitlementTransaction : DatabaseObject
    {
        [Key(true)]
        public int EntitlementTransactionID { get; set; }

        public int EntitlementRecommendationStateID { get; set; }

        public int SoftwareLicenseID { get; set; }

        public int PurchaseOrderDetailID { get; set; }

        /// <summary>
        /// The number of entitlements that the purchase order line gives the licence.
        /// </summary>
        public int Quantity { get; set; }
    }
}
