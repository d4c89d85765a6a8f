using System;
using System.Web;

namespace Welrotec.Web.Core.Profiling
{
    /// <summary>
    /// Gives each web request a UID, by which its log entries and events are traced.
    /// </summary>
    public static class RequestTracing
    {
        private const string c_RequestUIDKey = "Welrotec.Web.Core.Profiling.RequestUID";

        /// <summary>
        /// The UID of the request, given to it the first time it is asked for; null without a request.
        /// </summary>
        public static string GetRequestUID(HttpContextBase context)
        {
            if (context == null)
            {
                return null;
            }
            string requestUID = context.Items[c_RequestUIDKey] as string;
            if (requestUID == null)
            {
                requestUID = Guid.NewGuid().ToString();
                context.Items[c_RequestUIDKey] = requestUID;
            }
            return requestUID;
        }
    }
}
