using System.Linq;
using Welrotec.Web.Data.ViewModels;

namespace Welrotec.Web.Logic.Tests
{
    /// <summary>
    /// What the access rights of the tests grant.
    /// </summary>
    internal static class AccessRightTestData
    {
        /// <summary>
        /// The names of the features that the right grants at the privilege.
        /// </summary>
        public static string[] Granted(AccessRight right, PrivilegeType privilege)
        {
            // Only features at Grant count; Where and Select keep the feature set's order, which
            // callers compare exactly.
            return right.FeatureSets[privilege].Where(f => f.AccessLevel == AccessFeatureState.Grant).Select(f => f.Name).ToArray();
        }
    }
}
