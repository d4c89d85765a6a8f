namespace Welrotec.Web.Data.ViewModels.Computers
{
    /// <summary>
    /// Installer evidence that a computer edit adds to the computer's list or removes from it.
    /// </summary>
    public class ComputerInstallerEvidenceChangesModel
    {
        public int InstallerEvidenceID { get; set; }
    }
}
