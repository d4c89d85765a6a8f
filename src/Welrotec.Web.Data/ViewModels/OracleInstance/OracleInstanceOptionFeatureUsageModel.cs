/*
 * Carries one feature usage result: the HTTP status code of its response, the feature's name,
 * whether it is used, its evidence items, and a HostInfo for each string key.
 */
using System.Collections.Generic;
using System.Net;

namespace Welrotec.Web.Data.ViewModels.OracleInstance
{
    public class OracleInstanceOptionFeatureUsageModel
    {
        public HttpStatusCode ResponseStatusCode { get; set; }

        public string FeatureName { get; set; }

        public bool IsUsed { get; set; }

        public OracleInstanceOptionFeatureUsageDataModelEvidence[] Evidences { get; set; }

        public Dictionary<string, HostInfo> HostInformation { get; set; }
    }
}
