using System;
using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The value of a policy property of the inventory agent on one platform (Windows, Osx or Unix).
    /// </summary>
    public class BeaconPolicyPlatformPropertyValue : DatabaseObject
    {
        [Key(true)]
        public int BeaconPolicyPlatformPropertyValueID { get; set; }

        public string Platform { get; set; }

        public string KeyName { get; set; }

        public string Value { get; set; }
    }
}
