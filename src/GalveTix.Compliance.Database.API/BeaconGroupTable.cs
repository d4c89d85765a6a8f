/*
 * Fetches beacon groups by key and deletes them one at a time.
 */
using System.Linq;
using GalveTix.Database.Xpo;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The groups of inventory beacons.
    /// </summary>
    public class BeaconGroupTable : TableBase<BeaconGroup, BeaconGroupCollection>
    {
        public BeaconGroupTable(XpoSession session)
            : base(session)
        {
        }

        public BeaconGroup GetByID(int id)
        {
            return Session.GetObjectByKey<BeaconGroup>(id);
        }

        /// <summary>
        /// Passes Remove a query on the key column, so it matches at most one row; mapping rows
        /// that name the group are left untouched.
        /// </summary>
        public void RemoveByID(int id)
        {
            Remove(Session.Query<BeaconGroup>().Where(r => r.BeaconGroupID == id));
        }
    }
}
