using System.Collections.Generic;

namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// An area of the product, the privilege that a role has on it, and the features of each privilege.
    /// </summary>
    public class AccessRight
    {
        public AccessRight()
        {
            FeatureSets = new Dictionary<PrivilegeType, IEnumerable<AccessFeature>>();
            CustomFeatureSet = new List<AccessFeature>();
        }

        public string Name { get; set; }

        public string DisplayName { get; set; }

        public PrivilegeType PrivilegeType { get; set; }

        public Dictionary<PrivilegeType, IEnumerable<AccessFeature>> FeatureSets { get; set; }

        /// <summary>
        /// The features chosen one by one where the privilege is custom.
        /// </summary>
        public IEnumerable<AccessFeature> CustomFeatureSet { get; set; }
    }
}
