namespace Welrotec.Web.Data.ViewModels
{
    public class UnlicensedAccessRelatedLicenseListModel
    {
        public int SoftwareTitleID { get; set; }
    }
}
