using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// Another licence that an entitlement transaction could be processed into, with how well it matches.
    /// </summary>
    public class EntitlementTransactionOtherCandidate : DatabaseObject
    {
        [Key(true)]
        public int EntitlementTransactionOtherCandidateID { get; set; }

        public int EntitlementTransactionID { get; set; }

        public int SoftwareLicenseID { get; set; }

        /// <summary>
        /// Whether the candidate is a licence the entitlements would be upgraded from.
        /// </summary>
        public bool UpgradeFrom { get; set; }

        public bool LicenseNameMatched { get; set; }

        public bool PrimaryApplicationMatched { get; set; }

        public bool AnyApplicationMatched { get; set; }

        public bool MaintenanceSettingsMatched { get; set; }

        public bool EnterpriseGroupMatched { get; set; }

        public int NumberOfVersionsDifferent { get; set; }
    }
}
