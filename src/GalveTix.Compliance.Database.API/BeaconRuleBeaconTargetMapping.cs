using System;
using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A target of a beacon rule.
    /// </summary>
    public class BeaconRuleBeaconTargetMapping : DatabaseObject
    {
        [Key(true)]
        public int BeaconRuleBeaconTargetMappingID { get; set; }

        public int BeaconRuleID { get; set; }

        public int BeaconTargetID { get; set; }
    }
}
