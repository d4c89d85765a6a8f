// Stand-in for the Technopedia catalogue web service, which can't be had here: a plain HTTP server on 127.0.0.1
// that the Technopedia ServiceUrl of ExternalServicesConfig.json points at. It keeps no catalogue: it answers
// each GET of <ServiceUrl><id> with a TechnopediaResponse made from the ID in the path. The model, product and
// title are the ID, the model's URL is the address asked for; the owner and the dates are not known, so the
// owner is left out and both dates come with the exception "Unknown". A GET without an ID is answered 404.
using System;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Welrotec.Import.Services.Utils;

namespace Welrotec.Technopedia
{
    /// <summary>
    /// The HTTP stand-in for the Technopedia catalogue service, one per process.
    /// </summary>
    public static class TechnopediaApi
    {
        private static readonly object s_Lock = new object();
        private static HttpListener s_Listener;
        private static string s_BasePath;

        /// <summary>
        /// Starts answering under the service's address (an http://127.0.0.1:port/path/ address), once per process.
        /// </summary>
        public static void EnsureStarted(string serviceUrl)
        {
            lock (s_Lock)
            {
                if (s_Listener != null)
                {
                    return;
                }
                var uri = new Uri(serviceUrl);
                if (uri.Host != "127.0.0.1")
                {
                    throw new ArgumentException("The stand-in answers on 127.0.0.1 only, not on " + uri.Host + ".", "serviceUrl");
                }
                s_BasePath = uri.AbsolutePath.EndsWith("/") ? uri.AbsolutePath : uri.AbsolutePath + "/";
                s_Listener = new HttpListener();
                s_Listener.Prefixes.Add(uri.GetLeftPart(UriPartial.Authority) + "/");
                s_Listener.Start();
                var thread = new Thread(Serve) { IsBackground = true, Name = "TechnopediaApi" };
                thread.Start();
            }
        }

        private static void Serve()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = s_Listener.GetContext();
                }
                catch (HttpListenerException)
                {
                    return;
                }
                catch (ObjectDisposedException)
                {
                    return;
                }
                Answer(context);
            }
        }

        private static void Answer(HttpListenerContext context)
        {
            string path = context.Request.Url.AbsolutePath;
            string id = path.StartsWith(s_BasePath, StringComparison.Ordinal) ? Uri.UnescapeDataString(path.Substring(s_BasePath.Length)) : null;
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
            byte[] bytes = Encoding.UTF8.GetBytes(body);
            context.Response.StatusCode = (int)status;
            context.Response.ContentType = "application/json";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.OutputStream.Close();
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
