using System.Linq;
using Welrotec.Web.Core;

namespace GalveTix.Compliance.Logic.Core.API
{
    /// <summary>
    /// The access rights of the signed-in operator.
    /// </summary>
    public static class ComplianceRights
    {
        /// <summary>
        /// Whether the operator may do any of the actions on the resource.
        /// </summary>
        public static bool HasAccess(string resourceName, string[] actions)
        {
            return actions.Any(action => AccessRightHelper.HasAccess(resourceName, action));
        }
    }
}
