using System;
using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A target of the beacons' rules: the devices that its filters, mapped devices, sites and subnets take in, or whose name or IP address matches its patterns (<c>*</c> standing for any characters).
    /// </summary>
    public class BeaconTarget : DatabaseObject
    {
        [Key(true)]
        public int BeaconTargetID { get; set; }

        /// <summary>
        /// The target's name, as the beacon and inventory settings pages show it.
        /// </summary>
        public string Name { get; set; }

        public string Description { get; set; }

        public string DeviceNamePattern { get; set; }

        public string IPAddressPattern { get; set; }

        public bool Internal { get; set; }

        /// <summary>
        /// Whether the target is offered to operators.
        /// </summary>
        public bool Visible { get; set; }
    }
}
