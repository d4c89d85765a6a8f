using System;
using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The value of a policy property set on a beacon target.
    /// </summary>
    public class BeaconTargetPropertyValue : DatabaseObject
    {
        [Key(true)]
        public int BeaconTargetPropertyValueID { get; set; }

        public int BeaconTargetID { get; set; }

        public string KeyName { get; set; }

        public string Value { get; set; }
    }
}
