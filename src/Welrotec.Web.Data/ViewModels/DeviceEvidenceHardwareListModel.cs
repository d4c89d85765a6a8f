namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// A hardware object that the inventory manager holds of a computer.
    /// </summary>
    public class DeviceEvidenceHardwareListModel
    {
        public int ComputerId { get; set; }

        public int HardwareObjectID { get; set; }

        public string ClassName { get; set; }

        public string Name { get; set; }
    }
}
