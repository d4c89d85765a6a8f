using System.Collections.Generic;

namespace Welrotec.Beacon.Data.PolicyModel
{
    /// <summary>
    /// The targets that a device falls in.
    /// </summary>
    public class TargetingSet
    {
        public TargetingSet()
        {
            Targets = new List<Target>();
        }

        public List<Target> Targets { get; private set; }
    }
}
