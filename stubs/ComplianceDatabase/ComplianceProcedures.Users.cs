// Stand-in for the product's SQL Server compliance database (part of the database stand-in in
// stubs/ComplianceDatabase): the stored procedures and SQL functions of users, operators and tenants, each
// computing its answer from the stored rows.
using System.Linq;
using GalveTix.Compliance.Database.API;

namespace GalveTix.Compliance.Database.Impl.API
{
    public partial class ComplianceProcedures
    {
        /// <summary>
        /// dbo.IsMultiTenantEnabled: whether the database holds more than one tenant.
        /// </summary>
        public bool IsMultiTenantEnabled()
        {
            return m_Layer.GetXpoSession().Query<Tenant>().Count() > 1;
        }
    }
}
