using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The use rights of a licence.
    /// </summary>
    public class SoftwareLicenseUseRight : DatabaseObject
    {
        [Key]
        public int SoftwareLicenseUseRightID { get; set; }

        public int SoftwareLicenseID { get; set; }

        public bool CoverAllCloudProviders { get; set; }

        public string CoverOnPremise { get; set; }

        public string LicenseMobilityApplies { get; set; }

        public int? MinimumCoresPerHost { get; set; }

        public int? MinimumCoresPerHostNullable { get; set; }

        public int? MinimumCoresPerProcessor { get; set; }

        public int NumberOfCoresPerSocket { get; set; }

        public int? NumberOfProcessorsPerOSE { get; set; }

        public int? ReassignmentTimeLimit { get; set; }

        public string ReassignmentTimeLimitApplies { get; set; }

        public bool ThirdPartyAccessAllowed { get; set; }

        public int? TotalNumberOfCoresPerVMPerLicense { get; set; }
    }
}
