namespace Welrotec.Web.Data.ViewModels.Applications
{
    /// <summary>
    /// An application whose installer evidence is also evidence of the application asked about.
    /// </summary>
    public class OverlappingApplicationsListModel
    {
        public int SoftwareTitleID { get; set; }

        public int OverlappingSoftwareTitleID { get; set; }

        public string OverlappingSoftwareTitleName { get; set; }

        public int InstallerEvidenceID { get; set; }

        public string InstallerEvidenceName { get; set; }
    }
}
