namespace Welrotec.Web.Data.ViewModels.Computers
{
    /// <summary>
    /// Installer evidence that inventory found on a computer.
    /// </summary>
    public class ComputerEvidenceInstallerListModel
    {
        public int InstallerEvidenceID { get; set; }

        public string DisplayName { get; set; }

        public string Version { get; set; }

        public string Publisher { get; set; }
    }
}
