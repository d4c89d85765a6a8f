namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// The ID that an inventory source gives a discovered device.
    /// </summary>
    public class DiscoveredDeviceExternalDetailModel
    {
        public int DeviceID { get; set; }

        public int? FeedID { get; set; }

        public int ExternalID { get; set; }
    }
}
