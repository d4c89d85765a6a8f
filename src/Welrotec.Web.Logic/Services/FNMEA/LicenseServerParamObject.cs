using System.Collections.Generic;

namespace Welrotec.Web.Logic.Services.FNMEA
{
    /// <summary>
    /// The body posted to the FNMEA data server for the licence servers of vendor daemons.
    /// </summary>
    public class LicenseServerParamObject
    {
        public string TenantID { get; set; }

        public List<PublisherVendorDaemon> VendorDaemonList { get; set; }
    }
}
