namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// A container in which an application is installed.
    /// </summary>
    public class ApplicationContainersListModel
    {
        public string ApplicationContainersListModelKey { get; set; }

        public int SoftwareTitleID { get; set; }

        public int ComplianceComputerID { get; set; }

        public string ContainerName { get; set; }

        public string HostName { get; set; }
    }
}
