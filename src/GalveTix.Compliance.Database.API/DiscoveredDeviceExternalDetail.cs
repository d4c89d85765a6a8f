using System;
using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The ID that an inventory source (a connection) gives a discovered device.
    /// </summary>
    public class DiscoveredDeviceExternalDetail : DatabaseObject
    {
        [Key(true)]
        public int DiscoveredDeviceExternalDetailID { get; set; }

        public int DeviceID { get; set; }

        public int FeedID { get; set; }

        public int ExternalID { get; set; }
    }
}
