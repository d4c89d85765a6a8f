using System.Web;
using GalveTix.Compliance.Security.Sso;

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

        /// <summary>
        /// Whether the operator signed in through single sign-on of the software-as-a-service accounts.
        /// </summary>
        /// <summary>
        /// The identity of the signed-in operator; an anonymous one where none is signed in.
        /// </summary>
        public static System.Security.Principal.IIdentity Current
        {
            get
            {
                HttpContext context = HttpContext.Current;
                return context != null && context.User != null ? context.User.Identity : new System.Security.Principal.GenericIdentity(string.Empty);
            }
        }

        public static bool IsSaasUser
        {
            get
            {
                HttpContext context = HttpContext.Current;
                return context != null && context.User != null && context.User.Identity is ISsoIdentity;
            }
        }
    }
}
