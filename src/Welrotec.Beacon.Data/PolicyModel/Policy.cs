using System.Collections.Generic;

namespace Welrotec.Beacon.Data.PolicyModel
{
    /// <summary>
    /// The beacon policy as the beacons download it: its revision, its global properties, and its enabled rules
    /// with the targets and actions that they use.
    /// </summary>
    public class Policy
    {
        public Policy()
        {
            Rules = new List<Rule>();
            Targets = new TargetCollection();
            Actions = new List<BeaconAction>();
            Properties = new PropertyValueCollection();
        }

        public int RevisionNumber { get; set; }

        public List<Rule> Rules { get; private set; }

        public TargetCollection Targets { get; private set; }

        public List<BeaconAction> Actions { get; private set; }

        public PropertyValueCollection Properties { get; private set; }
    }
}
