/*
 * Checks whether an operator has a row granting access to a given tenant by fetching the first row
 * that matches both IDs.
 */
using System.Linq;
using GalveTix.Database.Xpo;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The operators' access to tenants.
    /// </summary>
    public class ComplianceOperatorTenantTable : TableBase<ComplianceOperatorTenant>
    {
        public ComplianceOperatorTenantTable(XpoSession session)
            : base(session)
        {
        }

        public ComplianceOperatorTenant GetByComplianceOperatorIDTenantId(int complianceOperatorID, short tenantId)
        {
            // Both IDs must match; null means no access row exists for that operator and tenant
            // pair.
            return Session.Query<ComplianceOperatorTenant>().FirstOrDefault(t => t.ComplianceOperatorID == complianceOperatorID && t.TenantId == tenantId);
        }
    }
}
