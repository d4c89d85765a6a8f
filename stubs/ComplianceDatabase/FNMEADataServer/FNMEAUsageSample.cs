// Part of the stand-in for the FNMEA (EvvoDor Manager for Engineering Applications) usage-analytics data server
// (see FNMEADataServer.cs): one usage sample the server holds, as it would have gathered it from a licence server.
using System;
using System.Collections.Generic;

namespace Welrotec.FNMEA
{
    /// <summary>
    /// A feature's usage on a licence server at one moment: the licences in use, those available and the
    /// checkouts denied, with the checkout's attributes that the report can break the usage down by.
    /// </summary>
    public class FNMEAUsageSample
    {
        public FNMEAUsageSample()
        {
            Attributes = new Dictionary<string, string>();
        }

        /// <summary>The tenant UID the sample belongs to (null outside a multi-tenant request).</summary>
        public string TenantID { get; set; }

        public string Publisher { get; set; }

        public string VendorDaemon { get; set; }

        public string LicenseServer { get; set; }

        public string Feature { get; set; }

        public DateTime Time { get; set; }

        /// <summary>The licences of the feature in use at the time.</summary>
        public int InUse { get; set; }

        /// <summary>The licences of the feature the server offers at the time.</summary>
        public int Available { get; set; }

        /// <summary>The checkouts denied at the time.</summary>
        public int Denied { get; set; }

        /// <summary>The organisation of the checkout's user.</summary>
        public string Org { get; set; }

        /// <summary>The key of the feature line the checkout used.</summary>
        public string LicenseKey { get; set; }

        /// <summary>The checkout's attributes by the breakdown names of FNMEABreakdownTypeValueRangeLookupStrategy
        /// (userHost, group, featureVersion, ...).</summary>
        public Dictionary<string, string> Attributes { get; private set; }
    }
}
