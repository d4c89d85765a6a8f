// Stand-in for the beacon broker (Welrotec.Broker): its beacon actions, for an installation of one tenant on
// premises, where the beacons that the broker knows are those stored in the tenant's compliance database.
using System;
using System.Linq;
using GalveTix.Compliance.Database.API;
using GalveTix.Compliance.Security.Sso;
using GalveTix.Database.Xpo;

namespace Welrotec.Broker.Connections
{
    public sealed class BeaconActions
    {
        internal BeaconActions()
        {
        }

        /// <summary>
        /// The tenant that the beacon of the UID belongs to: the installation's one tenant where a beacon with the UID
        /// is stored, else none.
        /// </summary>
        public ITenantInfo LookupTenant(Guid beaconUID)
        {
            return new XpoSession().Query<GalveTix.Compliance.Database.API.Beacon>().Any(b => b.BeaconUID == beaconUID) ? new TenantActions.TenantInfo(null) : null;
        }
    }
}
