using System.Collections.Generic;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A list of rows of BeaconTargetPropertyValue.
    /// </summary>
    public class BeaconTargetPropertyValueCollection : List<BeaconTargetPropertyValue>
    {
    }
}
