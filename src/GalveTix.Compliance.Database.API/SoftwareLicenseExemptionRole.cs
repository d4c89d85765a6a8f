using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// How many devices of one role (a computer role, such as a test or disaster-recovery server) a
    /// licence exempts; no limit where the limit is null.
    /// </summary>
    public class SoftwareLicenseExemptionRole : DatabaseObject
    {
        public SoftwareLicenseExemptionRole()
        {
        }

        public SoftwareLicenseExemptionRole(int softwareLicenseID, int exemptionRoleID)
        {
            SoftwareLicenseID = softwareLicenseID;
            ExemptionRoleID = exemptionRoleID;
        }

        [Key(true)]
        public int SoftwareLicenseExemptionRoleID { get; set; }

        public int SoftwareLicenseID { get; set; }

        /// <summary>
        /// The computer role that the licence exempts.
        /// </summary>
        public int ExemptionRoleID { get; set; }

        public int? ExemptionLimitNullable { get; set; }

        public int ExemptionLimit
        {
            get { return ExemptionLimitNullable.GetValueOrDefault(); }
            set { ExemptionLimitNullable = value; }
        }

        public bool IsExemptionLimitNull
        {
            get { return !ExemptionLimitNullable.HasValue; }
        }
    }
}
