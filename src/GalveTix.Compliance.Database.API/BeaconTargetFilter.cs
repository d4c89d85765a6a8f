using System;
using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A filter or a mapped device, site or subnet of a beacon target (<see cref="Kind"/>: MachineName, Subnet, Device, Site, SiteSubnet).
    /// </summary>
    public class BeaconTargetFilter : DatabaseObject
    {
        [Key(true)]
        public int BeaconTargetFilterID { get; set; }

        public int BeaconTargetID { get; set; }

        public string Kind { get; set; }

        public string FilterValue { get; set; }

        public int ObjectID { get; set; }

        public bool Include { get; set; }
    }
}
