using System;
using System.Collections.Generic;
using Welrotec.Beacon.Data.Scheduling;

namespace Welrotec.Beacon.Data.PolicyModel
{
    /// <summary>
    /// A rule of the beacon policy: an action run on targets on a schedule; an excluded (disabled) rule is not run.
    /// </summary>
    public class Rule
    {
        public Rule()
        {
            TargetNames = new List<string>();
            Schedule = new Schedule();
        }

        public int RuleID { get; set; }

        public string RuleName { get; set; }

        public bool Include { get; set; }

        public ICollection<string> TargetNames { get; set; }

        public string ActionName { get; set; }

        /// <summary>
        /// The rule's action, with its properties.
        /// </summary>
        public BeaconAction Action { get; set; }

        /// <summary>
        /// The UID that the program that made the rule gave it.
        /// </summary>
        public Guid ExternalId { get; set; }

        public Schedule Schedule { get; set; }
    }
}
