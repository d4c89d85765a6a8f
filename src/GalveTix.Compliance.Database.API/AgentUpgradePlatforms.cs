namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A platform of the inventory agent with its package, and whether agents on it are upgraded.
    /// </summary>
    public class AgentUpgradePlatforms
    {
        public int PackageID { get; set; }

        public string Platform { get; set; }

        public bool UpgradeEnabled { get; set; }
    }
}
