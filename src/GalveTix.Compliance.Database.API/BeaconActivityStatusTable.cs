/*
 * Looks up the activity states of inventory beacons by their key through the session.
 */
using System.Linq;
using GalveTix.Database.Xpo;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The states of the inventory beacons' activity.
    /// </summary>
    public class BeaconActivityStatusTable : TableBase<BeaconActivityStatus, BeaconActivityStatusCollection>
    {
        public BeaconActivityStatusTable(XpoSession session)
            : base(session)
        {
        }

        /// <summary>
        /// Fetches the row by primary key via GetObjectByKey, rather than through a LINQ query on
        /// the ID column.
        /// </summary>
        public BeaconActivityStatus GetByID(int id)
        {
            return Session.GetObjectByKey<BeaconActivityStatus>(id);
        }
    }
}
