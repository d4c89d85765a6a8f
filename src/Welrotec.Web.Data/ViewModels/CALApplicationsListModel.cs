namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// An application that client access licences (CALs) license.
    /// </summary>
    public class CALApplicationsListModel
    {
        public int SoftwareTitleID { get; set; }

        public string FullName { get; set; }

        public string Publisher { get; set; }

        public int SoftwareLicenseID { get; set; }

        public string LicenseName { get; set; }
    }
}
