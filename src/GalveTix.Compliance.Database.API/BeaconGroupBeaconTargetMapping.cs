using System;
using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A beacon target served by a beacon group.
    /// </summary>
    public class BeaconGroupBeaconTargetMapping : DatabaseObject
    {
        [Key(true)]
        public int BeaconGroupBeaconTargetMappingID { get; set; }

        public int BeaconGroupID { get; set; }

        public int BeaconTargetID { get; set; }
    }
}
