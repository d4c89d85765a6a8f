namespace Welrotec.Web.Data.ViewModels
{
    public class SoftwareLicenseMetricInfo
    {
        public string Name { get; set; }

        public int SoftwareLicenseMetricID { get; set; }

        public int SoftwareLicenseTypeID { get; set; }
    }
}
