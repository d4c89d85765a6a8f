namespace Welrotec.Web.Data.ViewModels
{
    public class ApplicationListModel
    {
        public string ApplicationLicenseKey { get; set; }

        public int SoftwareTitleID { get; set; }
    }
}
