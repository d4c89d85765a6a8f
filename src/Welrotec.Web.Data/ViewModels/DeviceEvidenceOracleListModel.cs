namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// An Oracle database instance that the inventory manager found on a computer.
    /// </summary>
    public class DeviceEvidenceOracleListModel
    {
        public int ComputerId { get; set; }

        public string InstanceName { get; set; }

        public string Version { get; set; }

        public string Edition { get; set; }
    }
}
