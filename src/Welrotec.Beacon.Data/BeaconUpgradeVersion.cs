using GalveTix.Compliance.Database.API;

namespace Welrotec.Beacon.Data
{
    /// <summary>
    /// A beacon version that beacons can be upgraded to: an available beacon package.
    /// </summary>
    public class BeaconUpgradeVersion
    {
        public BeaconUpgradeVersion(AvailablePackage package)
        {
            PackageID = package.AvailablePackageID;
            FriendlyVersionString = package.Version;
            BuildNumberString = package.Build;
            FullVersionString = string.IsNullOrEmpty(package.Build) ? package.Version : package.Version + "." + package.Build;
        }

        public int PackageID { get; private set; }

        /// <summary>
        /// The version as shown, such as 21.0.
        /// </summary>
        public string FriendlyVersionString { get; private set; }

        public string BuildNumberString { get; private set; }

        /// <summary>
        /// The version with its build number, such as 21.0.1234.
        /// </summary>
        public string FullVersionString { get; private set; }
    }
}
