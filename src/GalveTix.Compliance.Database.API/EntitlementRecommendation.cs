using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A recommended change of a licence's entitlements that purchases are processed into: the licence (or the
    /// licence definition of a licence to create), the action, the contract and the maintenance to set.
    /// </summary>
    public class EntitlementRecommendation : DatabaseObject
    {
        [Key(true)]
        public int EntitlementRecommendationID { get; set; }

        public int? SoftwareLicenseIDNullable { get; set; }

        public int SoftwareLicenseID
        {
            get { return SoftwareLicenseIDNullable.GetValueOrDefault(); }
            set { SoftwareLicenseIDNullable = value; }
        }

        public int? SoftwareLicenseDefinitionIDNullable { get; set; }

        public int ProcessActionID { get; set; }

        /// <summary>
        /// The maintenance to set, encrypted (see MaintenanceDefinition).
        /// </summary>
        public string MaintenanceDefinition { get; set; }

        public int EntitlementRecommendationStateID { get; set; }

        public int? ContractIDNullable { get; set; }

        public int? MaintenanceContractIDNullable { get; set; }

        public int SoftwareLicenseDefinitionID { get; set; }
    }
}
