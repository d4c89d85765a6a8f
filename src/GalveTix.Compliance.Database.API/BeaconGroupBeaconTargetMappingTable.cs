/*
 * Deletes the rows that link a beacon group to the beacon targets it serves.
 */
using System.Linq;
using GalveTix.Database.Xpo;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The beacon targets served by the beacon groups.
    /// </summary>
    public class BeaconGroupBeaconTargetMappingTable : TableBase<BeaconGroupBeaconTargetMapping, BeaconGroupBeaconTargetMappingCollection>
    {
        public BeaconGroupBeaconTargetMappingTable(XpoSession session)
            : base(session)
        {
        }

        /// <summary>
        /// Removes every target mapping of the group, while the targets and the group row itself
        /// are kept.
        /// </summary>
        public void RemoveAllByBeaconGroupID(int beaconGroupID)
        {
            Remove(Session.Query<BeaconGroupBeaconTargetMapping>().Where(r => r.BeaconGroupID == beaconGroupID));
        }
    }
}
