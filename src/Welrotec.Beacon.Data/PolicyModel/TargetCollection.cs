using System.Collections.Generic;

namespace Welrotec.Beacon.Data.PolicyModel
{
    /// <summary>
    /// The targets of the beacon policy.
    /// </summary>
    public class TargetCollection : List<Target>
    {
    }
}
