// Stand-in for the Oracle option feature-usage API (Oracle transparency), which can't be had here: a plain
// HTTP server on 127.0.0.1 that the oracleInstanceApiEndpoint setting points at. It answers each POST of an
// OracleOptionFeatureUsageApiModel with the feature usage computed from the request: the feature is used
// where the inventory the request reports found it used, by the instance on the host the request names.
using System;
using System.Collections.Generic;
using System.Net;
using Newtonsoft.Json;
using Welrotec.Web.Data.ViewModels.OracleInstance;
using Welrotec.Web.Logic.Services.OracleInstance;
using Welrotec.StandIns;

namespace Welrotec.OracleTransparency
{
    /// <summary>
    /// The HTTP stand-in for the Oracle option feature-usage API, one per process.
    /// </summary>
    public static class OracleOptionFeatureUsageApi
    {
        private static readonly LocalHttpListener s_Listener = new LocalHttpListener("OracleOptionFeatureUsageApi", Answer);

        /// <summary>
        /// Starts answering at the endpoint's address (an http://127.0.0.1:port/ address), once per process.
        /// </summary>
        public static void EnsureStarted(string endpointUri)
        {
            s_Listener.EnsureStarted(endpointUri, "endpointUri");
        }

        private static void Answer(HttpListenerContext context)
        {
            OracleOptionFeatureUsageApiModel request = context.Request.HttpMethod == "POST" ? JsonConvert.DeserializeObject<OracleOptionFeatureUsageApiModel>(LocalHttpListener.ReadBody(context)) : null;
            HttpStatusCode status;
            string body;
            if (request == null || request.FeatureName == null || request.InstanceDetails == null)
            {
                status = HttpStatusCode.BadRequest;
                body = "{}";
            }
            else
            {
                status = HttpStatusCode.OK;
                body = JsonConvert.SerializeObject(Usage(request));
            }
            LocalHttpListener.Reply(context, status, "application/json", body);
        }

        /// <summary>
        /// The feature usage of the request's option: one basic check of the instance on its host, which finds
        /// the feature used where the inventory did.
        /// </summary>
        private static OracleInstanceOptionFeatureUsageModel Usage(OracleOptionFeatureUsageApiModel request)
        {
            InstanceDetails instance = request.InstanceDetails;
            bool used = instance.UsedInInventory;
            var hosts = new Dictionary<string, HostInfo>();
            if (instance.HostName != null)
            {
                hosts[instance.HostName] = new HostInfo { IsLocal = true, ScanDate = instance.ScanDate ?? DateTime.MinValue };
            }
            return new OracleInstanceOptionFeatureUsageModel
            {
                FeatureName = request.FeatureName,
                IsUsed = used,
                Evidences = new[]
                {
                    new OracleInstanceOptionFeatureUsageDataModelEvidence
                    {
                        IsUsed = used,
                        Key = "OT_BASIC_CHECK",
                        MessageKey = used ? "OracleTransparency_FeatureUsed" : "OracleTransparency_FeatureNotUsed",
                        MessageParameters = new[] { request.FeatureName, instance.InstanceName, instance.HostName }
                    }
                },
                HostInformation = hosts
            };
        }
    }
}
