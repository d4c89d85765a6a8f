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

        public string MinimumCoresPerHost { get; set; }

        public int? MinimumCoresPerHostNullable { get; set; }

        public string MinimumCoresPerProcessor { get; set; }

        public int NumberOfCoresPerSocket { get; set; }

        public string NumberOfProcessorsPerOSE { get; set; }

        public string ReassignmentTimeLimit { get; set; }

        public string ReassignmentTimeLimitApplies { get; set; }

        public bool ThirdPartyAccessAllowed { get; set; }

        public string TotalNumberOfCoresPerVMPerLicense { get; set; }
    }
}
