using System.Collections.Generic;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A list of rows of BeaconRule.
    /// </summary>
    public class BeaconRuleCollection : List<BeaconRule>
    {
    }
}
