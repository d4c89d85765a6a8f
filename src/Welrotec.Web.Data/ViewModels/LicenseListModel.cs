namespace Welrotec.Web.Data.ViewModels
{
    public class LicenseListModel
    {
        public int SoftwareLicenseID { get; set; }
    }
}
