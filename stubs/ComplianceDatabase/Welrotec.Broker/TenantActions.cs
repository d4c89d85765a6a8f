// Stand-in for the beacon broker (Welrotec.Broker): its tenant actions, for an installation of one tenant.
// Compiled into the logic assembly, beside the database stand-in, as it answers in the program's types.
using System.Collections.Generic;
using System.Linq;
using GalveTix.Compliance.Security.Sso;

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

        /// <summary>
        /// Whether the installation is the global part of a multi-tenant system: never here.
        /// </summary>
        public bool IsMultiTenantGlobal()
        {
            return false;
        }

        /// <summary>
        /// Whether the installation runs in the cloud: never here.
        /// </summary>
        public bool IsCloudConfiguration()
        {
            return false;
        }

        /// <summary>
        /// Whether the installation is on the customer's premises and serves several tenants: never here.
        /// </summary>
        public bool IsOnPremisesMultiTenantConfiguration()
        {
            return false;
        }

        /// <summary>
        /// The tenant of the UID: none here, as the one tenant of the installation is not registered with a broker.
        /// </summary>
        public ITenantInfo LookupTenant(string tenantUID, ConnectionType connectionType)
        {
            return null;
        }

        /// <summary>
        /// The UID of the tenant that the domain names: none here, as no tenant is registered with a broker by its domain.
        /// </summary>
        public string LookupTenantUIDByDomain(string domain, ConnectionType connectionType)
        {
            return null;
        }

        /// <summary>
        /// The tenants that the connection reaches: those of the compliance database, read from its tenants table.
        /// </summary>
        public static IList<ITenantInfo> GetAllTenants(ConnectionType connectionType)
        {
            GalveTix.Compliance.Database.Impl.API.ComplianceDatabase.EnsureCreated();
            using (var session = new GalveTix.Database.Xpo.XpoSession())
            {
                return session.Query<GalveTix.Compliance.Database.API.Tenant>().ToList()
                    .Select(tenant => (ITenantInfo)new TenantInfo(tenant.TenantUID))
                    .ToList();
            }
        }

        /// <summary>
        /// A tenant as the broker knows it (the UID null for the one tenant of an on-premises installation).
        /// </summary>
        internal sealed class TenantInfo : ITenantInfo
        {
            public TenantInfo(string tenantUID)
            {
                TenantUID = tenantUID;
            }

            public string TenantUID { get; private set; }
        }
    }
}
