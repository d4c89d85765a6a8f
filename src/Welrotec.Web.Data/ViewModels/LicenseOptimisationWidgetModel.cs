namespace Welrotec.Web.Data.ViewModels
{
    public class LicenseOptimisationWidgetModel
    {
        public int LicenseOptimisationThreshold { get; set; }

        /// <summary>
        /// The licences with at least the threshold of entitlements unused.
        /// </summary>
        public int OptimisableLicenses { get; set; }
    }
}
