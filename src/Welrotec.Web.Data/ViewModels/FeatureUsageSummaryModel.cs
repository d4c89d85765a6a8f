namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// A row of the FNMEA feature usage summary: a feature's peak usage (and denials) on a licence server, broken
    /// down by the columns the report asked for; the columns not asked for stay null.
    /// </summary>
    public class FeatureUsageSummaryModel
    {
        public int Summary_ID { get; set; }

        public string Publisher { get; set; }

        public string VendorDaemon { get; set; }

        public string LicenseServer { get; set; }

        public string Feature { get; set; }

        public int PeakUsage { get; set; }

        public int? Denial { get; set; }

        public string AssetInfo { get; set; }

        public string LicenseKey { get; set; }

        public string Version { get; set; }

        public string Org { get; set; }

        public string User { get; set; }

        public string ExpDate { get; set; }

        public string Interval { get; set; }

        public string UserGroup { get; set; }

        public string UserDisplayName { get; set; }

        public string UserPlatform { get; set; }

        public string UserProject { get; set; }

        public string VendorString { get; set; }

        public string FeatureHostID { get; set; }

        public string EvvodorLicensingVersion { get; set; }

        public string UserIPAddress { get; set; }

        public string ProductVersion { get; set; }

        public string VendorDefinedString { get; set; }
    }
}
