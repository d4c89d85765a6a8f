using System;
using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A rule that the inventory beacons run: an action on targets (<see cref="BeaconRuleBeaconTargetMapping"/>)
    /// on a schedule; a rule that is not included is disabled.
    /// </summary>
    public class BeaconRule : DatabaseObject
    {
        [Key(true)]
        public int BeaconRuleID { get; set; }

        public string RuleName { get; set; }

        public int RulePriority { get; set; }

        /// <summary>
        /// The first target whose devices the rule runs on.
        /// </summary>
        public int BeaconTargetID { get; set; }

        public int BeaconRuleActionID { get; set; }

        /// <summary>
        /// Whether the rule is enabled.
        /// </summary>
        public bool Include { get; set; }

        public bool Internal { get; set; }

        /// <summary>
        /// The rule's schedule as XML.
        /// </summary>
        public string BeaconScheduleData { get; set; }
    }
}
