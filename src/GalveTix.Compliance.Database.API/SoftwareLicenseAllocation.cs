using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The allocation of a licence to a computer or user, or its exemption.
    /// </summary>
    public class SoftwareLicenseAllocation : DatabaseObject
    {
        [Key]
        public int SoftwareLicenseAllocationID { get; set; }

        public int NumberAllocated { get; set; }

        public int NumberUsed { get; set; }

        public int SoftwareLicenseAllocationStatusID { get; set; }

        public int SoftwareLicenseAllocationUserTypeID { get; set; }

        public int SoftwareLicenseAllocationUserTypeIDNullable { get; set; }

        public int SoftwareLicenseExemptionReasonID { get; set; }

        public int? SoftwareLicenseExemptionReasonIDNullable { get; set; }

        public int SoftwareLicenseID { get; set; }

        public int SoftwareLicenseKeyID { get; set; }

        public int? SoftwareLicenseKeyIDNullable { get; set; }
    }
}
