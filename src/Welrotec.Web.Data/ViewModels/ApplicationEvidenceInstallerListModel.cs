namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// An installer evidence by which an application is recognised, as the application's installer evidence list shows it.
    /// </summary>
    public class ApplicationEvidenceInstallerListModel
    {
        public int InstallerEvidenceID { get; set; }

        public string DisplayName { get; set; }

        public string Version { get; set; }

        public string Publisher { get; set; }
    }
}
