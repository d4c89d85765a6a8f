namespace Welrotec.Web.Data.ViewModels.Computers
{
    /// <summary>
    /// An installation of VMware ESX or vCenter Server on a computer.
    /// </summary>
    public class VmwareInstallationsListModel
    {
        public int ComplianceComputerID { get; set; }

        public string ComputerName { get; set; }

        public int SoftwareTitleID { get; set; }

        public string ApplicationName { get; set; }
    }
}
