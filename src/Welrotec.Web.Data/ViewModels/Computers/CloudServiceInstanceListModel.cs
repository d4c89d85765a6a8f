namespace Welrotec.Web.Data.ViewModels.Computers
{
    /// <summary>
    /// A cloud service instance, with its computer and provider.
    /// </summary>
    public class CloudServiceInstanceListModel
    {
        public int CloudServiceInstanceID { get; set; }

        public string InstanceCloudID { get; set; }

        public int? ComplianceComputerID { get; set; }

        public string ComputerName { get; set; }

        public int CloudServiceProviderID { get; set; }

        public string ServiceProvider { get; set; }
    }
}
