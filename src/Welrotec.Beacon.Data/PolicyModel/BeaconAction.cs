using System.Collections.Generic;

namespace Welrotec.Beacon.Data.PolicyModel
{
    /// <summary>
    /// An action of the beacon policy: what a rule does on its targets, set by property values.
    /// </summary>
    public class BeaconAction
    {
        public BeaconAction()
        {
            Properties = new List<PropertyValue>();
        }

        public int ActionID { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public bool IsBuiltin { get; set; }

        public List<PropertyValue> Properties { get; set; }
    }
}
