namespace Welrotec.Web.Data.ViewModels.Computers
{
    /// <summary>
    /// A computer from which virtual desktops or applications of another computer were accessed remotely.
    /// </summary>
    public class RemoteDeviceModel
    {
        public int ComplianceComputerID { get; set; }

        public string ComputerName { get; set; }

        public string DomainName { get; set; }

        public string OperatingSystem { get; set; }

        public int AccessedCatalogCount { get; set; }
    }
}
