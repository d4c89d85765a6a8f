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
    }
}
