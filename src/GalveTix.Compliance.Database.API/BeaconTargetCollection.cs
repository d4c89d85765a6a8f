using System.Collections.Generic;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A list of rows of BeaconTarget.
    /// </summary>
    public class BeaconTargetCollection : List<BeaconTarget>
    {
    }
}
