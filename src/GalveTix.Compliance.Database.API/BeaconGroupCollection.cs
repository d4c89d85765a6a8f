using System.Collections.Generic;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A list of rows of BeaconGroup.
    /// </summary>
    public class BeaconGroupCollection : List<BeaconGroup>
    {
    }
}
