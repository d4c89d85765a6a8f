using System;
using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A group of inventory beacons, with the targets they serve.
    /// </summary>
    public class BeaconGroup : DatabaseObject
    {
        [Key(true)]
        public int BeaconGroupID { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }
    }
}
