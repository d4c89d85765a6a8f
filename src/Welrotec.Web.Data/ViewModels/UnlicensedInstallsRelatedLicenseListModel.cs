namespace Welrotec.Web.Data.ViewModels
{
    public class UnlicensedInstallsRelatedLicenseListModel
    {
        public int SoftwareTitleID { get; set; }
    }
}
