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

        /// <summary>
        /// The tenant's organization, as the nullable column reads.
        /// </summary>
        public int? OrganizationIDNullable
        {
            get { return OrganizationID; }
        }

        public string TenantUID { get; set; }

        public string TenantName { get; set; }
    }
}
