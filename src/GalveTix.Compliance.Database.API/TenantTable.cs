using System.Linq;
using GalveTix.Database.Xpo;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The tenants.
    /// </summary>
    public class TenantTable : TableBase<Tenant, TenantCollection>
    {
        public TenantTable(XpoSession session)
            : base(session)
        {
        }

        /// <summary>
        /// The tenant of the UID, or null where none has it.
        /// </summary>
        public Tenant GetByUID(string tenantUID)
        {
            return Session.Query<Tenant>().FirstOrDefault(t => t.TenantUID == tenantUID);
        }
    }
}
