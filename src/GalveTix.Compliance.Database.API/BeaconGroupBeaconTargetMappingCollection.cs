using System.Collections.Generic;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A list of rows of BeaconGroupBeaconTargetMapping.
    /// </summary>
    public class BeaconGroupBeaconTargetMappingCollection : List<BeaconGroupBeaconTargetMapping>
    {
    }
}
