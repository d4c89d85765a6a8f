using System.Linq;
using GalveTix.Database.Xpo;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The policy properties set on the beacons' actions.
    /// </summary>
    public class BeaconRuleActionPropertyValueTable : TableBase<BeaconRuleActionPropertyValue, BeaconRuleActionPropertyValueCollection>
    {
        public BeaconRuleActionPropertyValueTable(XpoSession session)
            : base(session)
        {
        }
    }
}
