namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// A publisher and its vendor daemon known to the FNMEA data server; the ID is "publisher|vendor daemon".
    /// </summary>
    public class FeatureUsageSummaryPublisherListModel
    {
        public string PublisherID { get; set; }

        public string Publisher { get; set; }

        public string VendorDaemon { get; set; }
    }
}
