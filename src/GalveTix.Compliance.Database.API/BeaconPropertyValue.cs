using System;
using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A property that an inventory beacon reported about itself.
    /// </summary>
    public class BeaconPropertyValue : DatabaseObject
    {
        [Key(true)]
        public int BeaconPropertyValueID { get; set; }

        public int BeaconID { get; set; }

        public string KeyName { get; set; }

        public string Value { get; set; }
    }
}
