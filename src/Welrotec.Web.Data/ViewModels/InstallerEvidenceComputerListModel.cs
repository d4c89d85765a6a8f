namespace Welrotec.Web.Data.ViewModels
{
    public class InstallerEvidenceComputerListModel
    {
    }
}
