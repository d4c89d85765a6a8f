using System.Collections.Generic;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A list of rows of BeaconActivityStatus.
    /// </summary>
    public class BeaconActivityStatusCollection : List<BeaconActivityStatus>
    {
    }
}
