using System.Collections.Generic;

namespace Welrotec.Web.Logic.Services.FNMEA
{
    /// <summary>
    /// The body posted to the FNMEA data server for the feature usage summary.
    /// </summary>
    public class FeatureUsageParamObject
    {
        public string TenantID { get; set; }

        public List<string> Publisher { get; set; }

        public List<string> LicenseServer { get; set; }

        public List<string> Feature { get; set; }

        public string DescribeFeature { get; set; }

        public string Breakdown { get; set; }

        public string Period { get; set; }

        public string SummaryPeriod { get; set; }

        public string OrgBreakdown { get; set; }

        public bool ShowZeroUsage { get; set; }

        public bool ShowDenial { get; set; }
    }
}
