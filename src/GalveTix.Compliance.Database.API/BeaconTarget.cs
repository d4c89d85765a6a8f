using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A target of the beacons' rules: the devices whose name or IP address matches its patterns
    /// (<c>*</c> standing for any characters).
    /// </summary>
    public class BeaconTarget : DatabaseObject
    {
        [Key(true)]
        public int BeaconTargetID { get; set; }

        public string TargetName { get; set; }

        public string DeviceNamePattern { get; set; }

        public string IPAddressPattern { get; set; }
    }
}
