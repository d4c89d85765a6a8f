namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// A property of a hardware object that the inventory manager holds.
    /// </summary>
    public class DeviceEvidenceHardwareClassDetails
    {
        public int HardwareObjectID { get; set; }

        public string PropertyName { get; set; }

        public string PropertyValue { get; set; }
    }
}
