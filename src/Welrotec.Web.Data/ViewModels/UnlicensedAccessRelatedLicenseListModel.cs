namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// A licence linked to an application with access that no licence covers.
    /// </summary>
    public class UnlicensedAccessRelatedLicenseListModel
    {
        public int SoftwareTitleID { get; set; }

        public int SoftwareLicenseID { get; set; }

        public string LicenseName { get; set; }
    }
}
