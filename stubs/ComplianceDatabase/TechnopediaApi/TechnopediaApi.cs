// Stand-in for the Technopedia catalogue web service, which can't be had here: a plain HTTP server on 127.0.0.1
// that the Technopedia ServiceUrl of ExternalServicesConfig.json points at. It keeps no catalogue: it answers
// each GET of <ServiceUrl><id> with a TechnopediaResponse made from the ID in the path. The model, product and
// title are the ID, the model's URL is the address asked for; the owner and the dates are not known, so the
// owner is left out and both dates come with the exception "Unknown". A GET without an ID is answered 404.
using System;
using System.Net;
using Newtonsoft.Json;
using Welrotec.Import.Services.Utils;
using Welrotec.StandIns;

namespace Welrotec.Technopedia
{
    /// <summary>
    /// The HTTP stand-in for the Technopedia catalogue service, one per process.
    /// </summary>
    public static class TechnopediaApi
    {
        private static readonly LocalHttpListener s_Listener = new LocalHttpListener("TechnopediaApi", Answer);

        /// <summary>
        /// Starts answering under the service's address (an http://127.0.0.1:port/path/ address), once per process.
        /// </summary>
        public static void EnsureStarted(string serviceUrl)
        {
            s_Listener.EnsureStarted(serviceUrl, "serviceUrl");
        }

        private static void Answer(HttpListenerContext context)
        {
            string root = s_Listener.Address.AbsolutePath;
            string basePath = root.EndsWith("/") ? root : root + "/";
            string path = context.Request.Url.AbsolutePath;
            string id = path.StartsWith(basePath, StringComparison.Ordinal) ? Uri.UnescapeDataString(path.Substring(basePath.Length)) : null;
            HttpStatusCode status;
            string body;
            if (context.Request.HttpMethod != "GET" || String.IsNullOrEmpty(id) || id.Contains("/"))
            {
                status = HttpStatusCode.NotFound;
                body = "{}";
            }
            else
            {
                status = HttpStatusCode.OK;
                body = JsonConvert.SerializeObject(Model(id, context.Request.Url.GetLeftPart(UriPartial.Path)));
            }
            LocalHttpListener.Reply(context, status, "application/json", body);
        }

        /// <summary>
        /// The hardware model of the ID, named by it, at the address it was asked for.
        /// </summary>
        private static TechnopediaResponse Model(string id, string url)
        {
            return new TechnopediaResponse
            {
                Computer = new TechnopediaComputer
                {
                    Model = id,
                    ModelUrl = url,
                    Product = id,
                    Title = id,
                    IntroducedException = "Unknown",
                    ObsoleteException = "Unknown"
                }
            };
        }
    }
}
