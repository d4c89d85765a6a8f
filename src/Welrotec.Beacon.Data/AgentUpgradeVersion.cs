using GalveTix.Compliance.Database.API;

namespace Welrotec.Beacon.Data
{
    /// <summary>
    /// An inventory agent version that agents can be upgraded to: an available agent package.
    /// </summary>
    public class AgentUpgradeVersion
    {
        public AgentUpgradeVersion(AvailablePackage package)
        {
            PackageID = package.AvailablePackageID;
            FriendlyVersionString = package.Version;
            DisplayVersionString = package.Version;
        }

        public int PackageID { get; private set; }

        public string FriendlyVersionString { get; private set; }

        /// <summary>
        /// The version as the drop-down shows it.
        /// </summary>
        public string DisplayVersionString { get; set; }
    }
}
