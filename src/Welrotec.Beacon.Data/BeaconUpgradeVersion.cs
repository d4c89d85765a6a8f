namespace Welrotec.Beacon.Data
{
    /// <summary>
    /// A beacon version that beacons can be upgraded to: an available beacon package.
    /// </summary>
    public class BeaconUpgradeVersion
    {
        /// <summary>
        /// The available package that installs this version.
        /// </summary>
        public int PackageID { get; set; }

        public string FriendlyVersionString { get; set; }

        public string BuildNumberString { get; set; }
    }
}
