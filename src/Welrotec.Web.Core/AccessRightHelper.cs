using System;
using System.Web;
using Welrotec.LicenseManagement;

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

        /// <summary>
        /// Whether the operator may use the controller action, written "Controller/Action" (a leading "/" and a
        /// query are ignored): the right "Controller_Action". An HTTP GET of the action needs the same right.
        /// </summary>
        public static bool HasAccessToAction(string action, bool isHttpGet)
        {
            string path = action.Split('?')[0].Trim('/');
            int slash = path.LastIndexOf('/');
            return slash > 0 && HasAccess(path.Substring(0, slash).Replace('/', '_'), path.Substring(slash + 1));
        }

        /// <summary>
        /// Whether the installed licence makes the term, such as "FNMS full product", available.
        /// </summary>
        public static bool CheckLicenseTerm(string termName)
        {
            return License.CurrentLicense.GetTerm(termName).Available;
        }

        /// <summary>
        /// Whether the operator may use the action of the entity (the resource of the right "entity_action").
        /// </summary>
        public static bool HasAccessToAction(string action, string entity, bool isHttpGet)
        {
            return HasAccessToAction(entity + "/" + action, isHttpGet);
        }

        /// <summary>
        /// Whether the text names an action of the entity: both are plain names (letters, digits, '-' and '_'), as a
        /// controller's actions and the access rights' resources are; a part of a path such as "Purchases.Licenses" is not.
        /// </summary>
        public static bool DoesActionExist(string action, string entity, bool isHttpGet)
        {
            return !String.IsNullOrEmpty(action) && !String.IsNullOrEmpty(entity)
                && System.Text.RegularExpressions.Regex.IsMatch(action + entity, @"^[\w\-]+$");
        }
    }
}
