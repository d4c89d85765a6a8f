using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A tenant of the compliance database, with the organization it belongs to.
    /// </summary>
    public class Tenant : DatabaseObject
    {
        [Key]
        public int TenantID { get; set; }

        public int OrganizationID { get; set; }
    }
}
