namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// A licence linked to an application with installations that no licence covers.
    /// </summary>
    public class UnlicensedInstallsRelatedLicenseListModel
    {
        public int SoftwareTitleID { get; set; }

        public int SoftwareLicenseID { get; set; }

        public string LicenseName { get; set; }
    }
}
