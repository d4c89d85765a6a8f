using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A change to the number of entitlements that a purchase gives a licence: recommended while the purchase is
    /// pending, applied when it is accepted.
    /// </summary>
    public class EntitlementTransaction : DatabaseObject
    {
        public EntitlementTransaction()
        {
        }

        /// <summary>
        /// A copy of the transaction's values.
        /// </summary>
        public EntitlementTransaction(EntitlementTransaction other)
        {
            EntitlementTransactionID = other.EntitlementTransactionID;
            EntitlementRecommendationStateID = other.EntitlementRecommendationStateID;
            EntitlementTransactionTypeID = other.EntitlementTransactionTypeID;
            EntitlementRecommendationIDNullable = other.EntitlementRecommendationIDNullable;
            SoftwareLicenseIDNullable = other.SoftwareLicenseIDNullable;
            PurchaseOrderDetailID = other.PurchaseOrderDetailID;
            Quantity = other.Quantity;
            Adjustment = other.Adjustment;
            OtherCandidates = other.OtherCandidates;
            LicenseNameMatched = other.LicenseNameMatched;
            PrimaryApplicationMatched = other.PrimaryApplicationMatched;
            AnyApplicationMatched = other.AnyApplicationMatched;
            MaintenanceSettingsMatched = other.MaintenanceSettingsMatched;
            EnterpriseGroupMatched = other.EnterpriseGroupMatched;
            NumberOfVersionsDifferent = other.NumberOfVersionsDifferent;
        }

        /// <summary>
        /// A new transaction that processes entitlements of the purchase order line into the licence: accepted, so the
        /// line counts as processed to the licence.
        /// </summary>
        public static EntitlementTransaction Accepted(int purchaseOrderDetailID, int softwareLicenseID)
        {
            return new EntitlementTransaction
            {
                PurchaseOrderDetailID = purchaseOrderDetailID,
                SoftwareLicenseID = softwareLicenseID,
                EntitlementTransactionTypeID = (int)EntitlementTransactionType.Recommended,
                EntitlementRecommendationStateID = (int)EntitlementRecommendationState.Accepted
            };
        }

        [Key(true)]
        public int EntitlementTransactionID { get; set; }

        public int EntitlementRecommendationStateID { get; set; }

        public int EntitlementTransactionTypeID { get; set; }

        public int? EntitlementRecommendationIDNullable { get; set; }

        public int EntitlementRecommendationID
        {
            get { return EntitlementRecommendationIDNullable.GetValueOrDefault(); }
            set { EntitlementRecommendationIDNullable = value; }
        }

        public bool IsEntitlementRecommendationIDNull
        {
            get { return EntitlementRecommendationIDNullable == null; }
        }

        public int? SoftwareLicenseIDNullable { get; set; }

        public int SoftwareLicenseID
        {
            get { return SoftwareLicenseIDNullable.GetValueOrDefault(); }
            set { SoftwareLicenseIDNullable = value; }
        }

        public int PurchaseOrderDetailID { get; set; }

        /// <summary>
        /// The number of entitlements that the purchase order line gives the licence (applied).
        /// </summary>
        public int Quantity { get; set; }

        /// <summary>
        /// The number of entitlements that the transaction is to give the licence when it is accepted
        /// (negative for the licence that an upgrade takes them from).
        /// </summary>
        public int Adjustment { get; set; }

        /// <summary>
        /// Whether other licences could take the entitlements.
        /// </summary>
        public bool OtherCandidates { get; set; }

        public bool LicenseNameMatched { get; set; }

        public bool PrimaryApplicationMatched { get; set; }

        public bool AnyApplicationMatched { get; set; }

        public bool MaintenanceSettingsMatched { get; set; }

        public bool EnterpriseGroupMatched { get; set; }

        public int NumberOfVersionsDifferent { get; set; }
    }
}
