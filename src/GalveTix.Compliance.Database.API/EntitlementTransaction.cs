using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A change to the number of entitlements that a purchase gives a licence.
    /// </summary>
    public class EntitlementTransaction : DatabaseObject
    {
        [Key]
        public int EntitlementTransactionID { get; set; }

        public int EntitlementRecommendationStateID { get; set; }

        public int SoftwareLicenseID { get; set; }

        public int PurchaseOrderDetailID { get; set; }
    }
}
