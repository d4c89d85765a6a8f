using System.Collections.Generic;

namespace Welrotec.Web.Logic.Services.FNMEA
{
    /// <summary>
    /// The body posted to the FNMEA data server for its publishers, or for the features of licence servers.
    /// </summary>
    public class FeatureParamObject
    {
        public string TenantID { get; set; }

        public List<VendorDaemonLicenseServer> VdlsList { get; set; }
    }
}
