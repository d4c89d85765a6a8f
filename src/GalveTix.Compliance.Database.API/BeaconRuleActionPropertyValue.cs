using System;
using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The value of a policy property set on a beacon rule action.
    /// </summary>
    public class BeaconRuleActionPropertyValue : DatabaseObject
    {
        [Key(true)]
        public int BeaconRuleActionPropertyValueID { get; set; }

        public int BeaconRuleActionID { get; set; }

        public string KeyName { get; set; }

        public string Value { get; set; }
    }
}
