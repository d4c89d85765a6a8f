using Welrotec.Web.Core.Models;

namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// The query of the FNMEA feature usage summary: the publishers (vendor daemons), licence servers and features
    /// chosen, the period, and how the usage is summarised and broken down.
    /// </summary>
    public class FeatureUsageSummaryParams
    {
        public StringKeyValueSetCollection Publisher { get; set; }

        public StringKeyValueSetCollection LicenseServer { get; set; }

        public StringKeyValueSetCollection Feature { get; set; }

        public bool DescribeFeature { get; set; }

        public string[] BreakdownBy { get; set; }

        public DateRange Period { get; set; }

        public FNMEASummaryPeriod SummaryPeriod { get; set; }

        public bool OrgBreakdownBy { get; set; }

        public bool ShowZeroUsage { get; set; }

        public bool ShowDenial { get; set; }
    }
}
