/*
 * Deletes the rows that place inventory beacons in a beacon group.
 */
using System.Linq;
using GalveTix.Database.Xpo;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The inventory beacons of the beacon groups.
    /// </summary>
    public class BeaconGroupBeaconMappingTable : TableBase<BeaconGroupBeaconMapping, BeaconGroupBeaconMappingCollection>
    {
        public BeaconGroupBeaconMappingTable(XpoSession session)
            : base(session)
        {
        }

        /// <summary>
        /// Removes every mapping row of the group, but leaves the beacons and the group row itself
        /// in place.
        /// </summary>
        public void RemoveAllByBeaconGroupID(int beaconGroupID)
        {
            Remove(Session.Query<BeaconGroupBeaconMapping>().Where(r => r.BeaconGroupID == beaconGroupID));
        }
    }
}
