namespace Welrotec.Web.Data.ViewModels.Computers
{
    /// <summary>
    /// A virtual machine that runs on a host.
    /// </summary>
    public class VirtualMachinesListModel
    {
        public int ComplianceComputerID { get; set; }

        public string ComputerName { get; set; }

        public string FriendlyName { get; set; }

        public int? HostComplianceComputerID { get; set; }

        public string HostName { get; set; }

        public bool IsHostAssignedManually { get; set; }
    }
}
