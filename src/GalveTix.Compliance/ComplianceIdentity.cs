using System.Web;

namespace GalveTix.Compliance
{
    /// <summary>
    /// The identity of the operator signed in to the current request.
    /// </summary>
    public static class ComplianceIdentity
    {
        /// <summary>
        /// The operator's login, or null outside a request with a signed-in operator.
        /// </summary>
        public static string UserName
        {
            get
            {
                HttpContext context = HttpContext.Current;
                return context != null && context.User != null && context.User.Identity.IsAuthenticated ? context.User.Identity.Name : null;
            }
        }
    }
}
