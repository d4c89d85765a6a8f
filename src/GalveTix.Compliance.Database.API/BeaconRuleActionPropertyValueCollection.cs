using System.Collections.Generic;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A list of rows of BeaconRuleActionPropertyValue.
    /// </summary>
    public class BeaconRuleActionPropertyValueCollection : List<BeaconRuleActionPropertyValue>
    {
    }
}
