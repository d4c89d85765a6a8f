using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The value of a setting of the inventory beacons' policy.
    /// </summary>
    public class BeaconPolicyPropertyValue : DatabaseObject
    {
        public BeaconPolicyPropertyValue()
        {
        }

        public BeaconPolicyPropertyValue(string keyName, string value)
        {
            KeyName = keyName;
            Value = value;
        }

        [Key(true)]
        public int BeaconPolicyPropertyValueID { get; set; }

        public string KeyName { get; set; }

        public string Value { get; set; }
    }
}
