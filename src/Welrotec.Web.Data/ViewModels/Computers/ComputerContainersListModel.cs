/*
 * Row listing a container that a computer hosts: the container's own computer key, its host's key,
 * name, operating system and status.
 */
namespace Welrotec.Web.Data.ViewModels.Computers
{
    /// <summary>
    /// A container that a computer hosts.
    /// </summary>
    public class ComputerContainersListModel
    {
        public int ComplianceComputerID { get; set; }

        public int HostComplianceComputerID { get; set; }

        public string ContainerName { get; set; }

        public string OperatingSystem { get; set; }

        public int ComplianceComputerStatusID { get; set; }
    }
}
