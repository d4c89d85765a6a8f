using System.Collections.Generic;
using System.Linq;
using GalveTix.Compliance.Database.API;

namespace Welrotec.Beacon.Data
{
    /// <summary>
    /// The inventory agent versions of the available packages, one per version, in the order given.
    /// </summary>
    public class AgentUpgradeVersionList : List<AgentUpgradeVersion>
    {
        public AgentUpgradeVersionList(IEnumerable<AvailablePackage> packages)
        {
            AddRange(packages.GroupBy(p => p.Version).Select(g => new AgentUpgradeVersion(g.First())));
        }
    }
}
