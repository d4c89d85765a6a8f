using System.Collections.Generic;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A list of rows of BeaconGroupBeaconMapping.
    /// </summary>
    public class BeaconGroupBeaconMappingCollection : List<BeaconGroupBeaconMapping>
    {
    }
}
