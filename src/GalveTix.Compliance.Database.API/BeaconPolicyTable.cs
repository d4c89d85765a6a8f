using System.Linq;
using GalveTix.Database.Xpo;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The revisions of the inventory beacons' policy.
    /// </summary>
    public class BeaconPolicyTable : TableBase<BeaconPolicy>
    {
        public BeaconPolicyTable(XpoSession session)
            : base(session)
        {
        }
    }
}
