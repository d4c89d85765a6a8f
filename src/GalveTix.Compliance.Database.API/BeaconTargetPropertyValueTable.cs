using System.Linq;
using GalveTix.Database.Xpo;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The policy properties set on the beacon targets.
    /// </summary>
    public class BeaconTargetPropertyValueTable : TableBase<BeaconTargetPropertyValue, BeaconTargetPropertyValueCollection>
    {
        public BeaconTargetPropertyValueTable(XpoSession session)
            : base(session)
        {
        }
    }
}
