using System;
using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// An inventory beacon of a beacon group.
    /// </summary>
    public class BeaconGroupBeaconMapping : DatabaseObject
    {
        [Key(true)]
        public int BeaconGroupBeaconMappingID { get; set; }

        public int BeaconGroupID { get; set; }

        public int BeaconID { get; set; }
    }
}
