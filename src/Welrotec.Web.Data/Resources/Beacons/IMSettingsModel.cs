namespace Welrotec.Web.Data.Resources.Beacons
{
    /// <summary>
    /// The texts of the inventory settings.
    /// </summary>
    public static class IMSettingsModel
    {
        /// <summary>
        /// A beacon version with its build number.
        /// </summary>
        public static string BeaconVersionFormatString
        {
            get { return "{0} (build {1})"; }
        }
    }
}
