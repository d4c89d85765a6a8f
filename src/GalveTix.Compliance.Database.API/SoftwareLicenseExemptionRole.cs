using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// How many devices of one role a licence exempts.
    /// </summary>
    public class SoftwareLicenseExemptionRole : DatabaseObject
    {
        [Key]
        public int SoftwareLicenseExemptionRoleID { get; set; }

        public int? ExemptionLimitNullable { get; set; }

        public int ExemptionRoleID { get; set; }

        public int ExemptionLimit { get; set; }

        public bool IsExemptionLimitNull { get; set; }

        public int SoftwareLicenseID { get; set; }
    }
}
