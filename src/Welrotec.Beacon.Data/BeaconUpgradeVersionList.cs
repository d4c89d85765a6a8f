using System.Collections.Generic;

namespace Welrotec.Beacon.Data
{
    /// <summary>
    /// The beacon versions that beacons can be upgraded to, the latest first.
    /// </summary>
    public class BeaconUpgradeVersionList : List<BeaconUpgradeVersion>
    {
    }
}
