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

        public List<string> TargetNames { get; set; }

        public string ActionName { get; set; }

        public Schedule Schedule { get; set; }
    }
}
