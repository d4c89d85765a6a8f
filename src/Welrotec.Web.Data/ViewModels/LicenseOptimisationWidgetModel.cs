namespace Welrotec.Web.Data.ViewModels
{
    public class LicenseOptimisationWidgetModel
    {
        public int LicenseOptimisationThreshold { get; set; }
    }
}
