using System;

namespace Welrotec.Web.Core
{
    /// <summary>
    /// Extensions of URL texts.
    /// </summary>
    public static class UrlExtensions
    {
        /// <summary>
        /// The URL with the parameter appended to its query.
        /// </summary>
        public static string UrlAppendParameter(this string url, string name, string value)
        {
            return url + (url.IndexOf('?') >= 0 ? "&" : "?") + Uri.EscapeDataString(name) + "=" + Uri.EscapeDataString(value ?? String.Empty);
        }
    }
}
