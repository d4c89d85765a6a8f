namespace GalveTix.Compliance.Logic.Core.API.InfosAndCollections
{
    /// <summary>
    /// A licence to which maintenance may move, with what it has in common with the licence that the maintenance leaves.
    /// </summary>
    public class MoveMaintenanceCandidate
    {
        public int SoftwareLicenseID { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// The entitlements that the licence holds from purchases.
        /// </summary>
        public int SoftwareLicensePurchased { get; set; }

        public bool LicenseNameMatched { get; set; }

        public bool PrimaryApplicationMatched { get; set; }

        public bool MaintenanceSettingsMatched { get; set; }

        public bool EnterpriseGroupMatched { get; set; }
    }
}
