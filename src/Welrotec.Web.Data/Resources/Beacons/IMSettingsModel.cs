namespace Welrotec.Web.Data.Resources.Beacons
{
    /// <summary>
    /// The texts of the inventory settings: how beacon and agent versions are shown.
    /// </summary>
    public static class IMSettingsModel
    {
        public static string BeaconVersionFormatString
        {
            get { return "{0} (build {1})"; }
        }

        public static string ManualAgentVersionBuildFormatString
        {
            get { return "{0} (build {1}) - {2}"; }
        }

        public static string ManualAgentVersionFormatString
        {
            get { return "{0} - {1}"; }
        }

        public static string LatestAgentUpgrageVersionFormatString
        {
            get { return "Latest version ({0})"; }
        }
    }
}
