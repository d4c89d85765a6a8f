using System.Collections.Generic;

namespace Welrotec.Web.Logic.Services.FNMEA
{
    /// <summary>
    /// The body posted to the FNMEA data server for a feature's peak usage and denials.
    /// </summary>
    public class PeakUsageDenialParamObject
    {
        public string TenantID { get; set; }

        public List<string> Publisher { get; set; }

        public List<string> LicenseServer { get; set; }

        public List<string> Feature { get; set; }

        public string Period { get; set; }
    }
}
