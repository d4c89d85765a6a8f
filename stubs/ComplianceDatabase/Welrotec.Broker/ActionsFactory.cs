// Stand-in for the beacon broker (Welrotec.Broker), the server that commands the tenants' machines and
// inventory beacons: it is not rebuilt. This installation has one tenant and no broker behind it.
namespace Welrotec.Broker.Connections
{
    public static class ActionsFactory
    {
        private static readonly TenantActions s_TenantActions = new TenantActions();
        private static readonly BeaconActions s_BeaconActions = new BeaconActions();

        public static TenantActions TenantActions
        {
            get { return s_TenantActions; }
        }

        public static BeaconActions BeaconActions
        {
            get { return s_BeaconActions; }
        }
    }
}
