using System.Collections.Generic;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A list of rows of BeaconPropertyValue.
    /// </summary>
    public class BeaconPropertyValueCollection : List<BeaconPropertyValue>
    {
    }
}
