namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// A computer as the virtual machine search finds it.
    /// </summary>
    public class VirtualMachinesSearchModel
    {
        public int ComplianceComputerID { get; set; }

        public string Name { get; set; }

        public int ComplianceComputerTypeID { get; set; }

        public string HostName { get; set; }
    }
}
