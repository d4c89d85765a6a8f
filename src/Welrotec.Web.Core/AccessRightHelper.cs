using System.Web;

namespace Welrotec.Web.Core
{
    /// <summary>
    /// Checks the access rights of the operator signed in to the current request. The rights are the
    /// roles of the request's principal, named "resource_action" (such as "CMLicenses_create").
    /// </summary>
    public static class AccessRightHelper
    {
        public static bool HasAccess(string resourceName, string action)
        {
            HttpContext context = HttpContext.Current;
            return context != null && context.User != null && context.User.IsInRole(resourceName + "_" + action);
        }
    }
}
