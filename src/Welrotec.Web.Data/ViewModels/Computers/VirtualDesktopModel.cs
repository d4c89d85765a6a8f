namespace Welrotec.Web.Data.ViewModels.Computers
{
    /// <summary>
    /// A virtual device: a virtual machine, with its host.
    /// </summary>
    public class VirtualDesktopModel
    {
        public int ComplianceComputerID { get; set; }

        public string ComputerName { get; set; }

        public string DomainName { get; set; }

        public string OperatingSystem { get; set; }

        public int? HostComplianceComputerID { get; set; }

        public string HostName { get; set; }

        public int StatusID { get; set; }
    }
}
