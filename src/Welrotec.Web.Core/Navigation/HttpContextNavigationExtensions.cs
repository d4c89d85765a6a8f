using System.Web;

namespace Welrotec.Web.Core.Navigation
{
    public static class HttpContextNavigationExtensions
    {
        private const string c_WebViewKey = "Welrotec.Web.Core.Navigation.WebView";

        /// <summary>
        /// The page that the request shows, as the web UI set it for the request; null where it set none.
        /// </summary>
        public static WebView GetWebView(this HttpContextBase context)
        {
            return context.Items[c_WebViewKey] as WebView;
        }
    }
}
