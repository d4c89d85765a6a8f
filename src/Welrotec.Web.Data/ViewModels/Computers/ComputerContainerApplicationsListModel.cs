namespace Welrotec.Web.Data.ViewModels.Computers
{
    /// <summary>
    /// An application installed in a container that a computer hosts.
    /// </summary>
    public class ComputerContainerApplicationsListModel
    {
        public string ComputerContainerApplicationsListModelKey { get; set; }

        public int ComplianceComputerID { get; set; }

        public int ContainerComplianceComputerID { get; set; }

        public string ContainerName { get; set; }

        public int SoftwareTitleID { get; set; }

        public string FullName { get; set; }

        public string Publisher { get; set; }
    }
}
