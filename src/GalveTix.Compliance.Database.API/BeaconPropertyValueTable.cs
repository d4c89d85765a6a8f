/*
 * Looks up a property that one beacon reported, by beacon and key name together.
 */
using System.Linq;
using GalveTix.Database.Xpo;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The properties that the inventory beacons reported about themselves.
    /// </summary>
    public class BeaconPropertyValueTable : TableBase<BeaconPropertyValue, BeaconPropertyValueCollection>
    {
        public BeaconPropertyValueTable(XpoSession session)
            : base(session)
        {
        }

        /// <summary>
        /// Both conditions must hold, so the same key name on another beacon never matches; it
        /// returns null when nothing matches.
        /// </summary>
        public BeaconPropertyValue GetByBeaconIDKeyName(int beaconID, string keyName)
        {
            return Session.Query<BeaconPropertyValue>().FirstOrDefault(r => r.BeaconID == beaconID && r.KeyName == keyName);
        }
    }
}
