using System;
using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A rule that the inventory beacons run on the devices of a target.
    /// </summary>
    public class BeaconRule : DatabaseObject
    {
        [Key(true)]
        public int BeaconRuleID { get; set; }

        public string RuleName { get; set; }

        public int RulePriority { get; set; }

        /// <summary>
        /// The target whose devices the rule runs on.
        /// </summary>
        public int BeaconTargetID { get; set; }
    }
}
