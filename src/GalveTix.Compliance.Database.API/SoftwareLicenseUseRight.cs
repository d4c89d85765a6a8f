using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The use rights of a licence.
    /// </summary>
    public class SoftwareLicenseUseRight : DatabaseObject
    {
        [Key(true)]
        public int SoftwareLicenseUseRightID { get; set; }

        public bool CoverAllCloudProviders { get; set; }

        public bool CoverOnPremise { get; set; }

        public bool LicenseMobilityApplies { get; set; }

        public int MinimumCoresPerHost
        {
            get { return MinimumCoresPerHostNullable.GetValueOrDefault(); }
            set { MinimumCoresPerHostNullable = value; }
        }

        public int? MinimumCoresPerHostNullable { get; set; }

        public int MinimumCoresPerProcessor { get; set; }

        public int NumberOfCoresPerSocket { get; set; }

        public int NumberOfProcessorsPerOSE { get; set; }

        public int ReassignmentTimeLimit { get; set; }

        public bool ReassignmentTimeLimitApplies { get; set; }

        public bool ThirdPartyAccessAllowed { get; set; }

        public int TotalNumberOfCoresPerVMPerLicense { get; set; }

        /// <summary>
        /// The licence whose use rights these are, or 0 where they are the default use rights of a licence metric.
        /// </summary>
        public int SoftwareLicenseID { get; set; }

        /// <summary>
        /// The licence metric (licence model) whose default use rights these are, or null where they are a licence's.
        /// </summary>
        public int? SoftwareLicenseMetricID { get; set; }
    }
}
