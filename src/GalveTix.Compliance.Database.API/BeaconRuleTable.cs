/*
 * Fetches the rules of the inventory beacons by their primary key.
 */
using System.Linq;
using GalveTix.Database.Xpo;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The rules of the inventory beacons.
    /// </summary>
    public class BeaconRuleTable : TableBase<BeaconRule, BeaconRuleCollection>
    {
        public BeaconRuleTable(XpoSession session)
            : base(session)
        {
        }

        /// <summary>
        /// Uses GetObjectByKey, so the ID must be the BeaconRuleID key value.
        /// </summary>
        public BeaconRule GetByID(int id)
        {
            return Session.GetObjectByKey<BeaconRule>(id);
        }
    }
}
