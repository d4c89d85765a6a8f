using GalveTix.Database.Xpo;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The targets of the beacons' rules.
    /// </summary>
    public class BeaconTargetTable : TableBase<BeaconTarget, BeaconTargetCollection>
    {
        public BeaconTargetTable(XpoSession session)
            : base(session)
        {
        }
    }
}
