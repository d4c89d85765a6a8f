namespace Welrotec.Web.Data.ViewModels
{
    public class LicenseHistoryListModel
    {
        public int SoftwareLicenseID { get; set; }
    }
}
