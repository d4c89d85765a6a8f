using System.Collections.Generic;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A list of rows of BeaconPolicyPropertyValue.
    /// </summary>
    public class BeaconPolicyPropertyValueCollection : List<BeaconPolicyPropertyValue>
    {
    }
}
