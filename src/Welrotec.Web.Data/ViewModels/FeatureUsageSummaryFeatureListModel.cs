namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// A feature of a vendor daemon; the ID is "vendor daemon|feature".
    /// </summary>
    public class FeatureUsageSummaryFeatureListModel
    {
        public string FeatureID { get; set; }

        public string VendorDaemon { get; set; }

        public string Feature { get; set; }
    }
}
