/*
 * Looks up the actions of beacon rules by their name.
 */
using System.Linq;
using GalveTix.Database.Xpo;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The actions of the beacons' rules.
    /// </summary>
    public class BeaconRuleActionTable : TableBase<BeaconRuleAction, BeaconRuleActionCollection>
    {
        public BeaconRuleActionTable(XpoSession session)
            : base(session)
        {
        }

        /// <summary>
        /// Compares names with ==, which the query provider evaluates; it gives the first match, or
        /// null when none exists.
        /// </summary>
        public BeaconRuleAction GetByName(string name)
        {
            return Session.Query<BeaconRuleAction>().FirstOrDefault(r => r.Name == name);
        }
    }
}
