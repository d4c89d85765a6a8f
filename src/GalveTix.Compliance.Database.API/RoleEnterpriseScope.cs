using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// An enterprise group in the enterprise scope of a role: the role's "CMEnterprise" read right on the group.
    /// </summary>
    public class RoleEnterpriseScope : DatabaseObject
    {
        [Key(true)]
        public int RoleEnterpriseScopeID { get; set; }

        /// <summary>
        /// The GroupID of the role.
        /// </summary>
        public int RoleGroupID { get; set; }

        /// <summary>
        /// The GroupID of the group in its scope.
        /// </summary>
        public int GroupID { get; set; }
    }
}
