/*
 * Reads and deletes the beacon policy settings by their key name.
 */
using System.Linq;
using GalveTix.Database.Xpo;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The settings of the inventory beacons' policy.
    /// </summary>
    public class BeaconPolicyPropertyValueTable : TableBase<BeaconPolicyPropertyValue, BeaconPolicyPropertyValueCollection>
    {
        public BeaconPolicyPropertyValueTable(XpoSession session)
            : base(session)
        {
        }

        /// <summary>
        /// Without an OrderBy, the row returned when several share a key name is not fixed by this
        /// query; it returns null when none matches.
        /// </summary>
        public BeaconPolicyPropertyValue GetByKeyName(string keyName)
        {
            return Session.Query<BeaconPolicyPropertyValue>().FirstOrDefault(r => r.KeyName == keyName);
        }

        /// <summary>
        /// Removes every row with the key name, duplicates included, not just the first.
        /// </summary>
        public void RemoveByKeyName(string keyName)
        {
            Remove(Session.Query<BeaconPolicyPropertyValue>().Where(r => r.KeyName == keyName));
        }
    }
}
