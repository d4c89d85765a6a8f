using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The entitlements of a licence assigned to an enterprise group, in the signed-in operator's scope.
    /// </summary>
    public class SoftwareLicenseGroupAllocationTotalsCurrentUser : DatabaseObject
    {
        [Key]
        public int SoftwareLicenseGroupAllocationTotalsCurrentUserID { get; set; }

        public int SoftwareLicenseID { get; set; }

        public int? NumberAllocated { get; set; }
    }
}
