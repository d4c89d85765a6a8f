using System.Collections.Generic;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A list of rows of BeaconRuleAction.
    /// </summary>
    public class BeaconRuleActionCollection : List<BeaconRuleAction>
    {
    }
}
