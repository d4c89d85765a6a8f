namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// An installation that the inventory manager holds of a computer.
    /// </summary>
    public class DeviceEvidenceSoftwareListModel
    {
        public int ComputerId { get; set; }

        public string Publisher { get; set; }

        public string Name { get; set; }

        public string Version { get; set; }
    }
}
