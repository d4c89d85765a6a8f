// Stand-in for the beacon broker (Welrotec.Broker): its tenant actions, for an installation of one tenant.
namespace Welrotec.Broker.Connections
{
    public sealed class TenantActions
    {
        internal TenantActions()
        {
        }

        /// <summary>
        /// Whether the installation serves several tenants: never here.
        /// </summary>
        public bool IsMultiTenantSystem()
        {
            return false;
        }
    }
}
