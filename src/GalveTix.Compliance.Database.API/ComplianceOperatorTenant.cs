using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The access of an operator to a tenant.
    /// </summary>
    public class ComplianceOperatorTenant : DatabaseObject
    {
        [Key(true)]
        public int ComplianceOperatorTenantID { get; set; }

        public int ComplianceOperatorID { get; set; }

        public short TenantId { get; set; }
    }
}
