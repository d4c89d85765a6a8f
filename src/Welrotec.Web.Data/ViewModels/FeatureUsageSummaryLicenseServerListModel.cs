namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// A licence server serving a vendor daemon; the ID is "licence server|vendor daemon".
    /// </summary>
    public class FeatureUsageSummaryLicenseServerListModel
    {
        public string LicenseServerID { get; set; }

        public string LicenseServer { get; set; }

        public string VendorDaemon { get; set; }
    }
}
