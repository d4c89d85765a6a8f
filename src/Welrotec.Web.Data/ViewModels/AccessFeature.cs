using System.Collections.Generic;

namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// A feature of an area of the product (a right: an action on a resource) and whether a role may use it.
    /// </summary>
    public class AccessFeature
    {
        public string Name { get; set; }

        public string DisplayName { get; set; }

        public string GroupName { get; set; }

        /// <summary>
        /// Together with ActionClass, this names the right: an action on this resource.
        /// </summary>
        public string ResourceName { get; set; }

        public string ActionClass { get; set; }

        /// <summary>
        /// Whether the role may use the feature.
        /// </summary>
        public AccessFeatureState AccessLevel { get; set; }

        public PrivilegeType MinimumPrivilegeType { get; set; }

        /// <summary>
        /// The features that come with this one.
        /// </summary>
        public List<AccessFeature> DependentAccessFeatures { get; set; }
    }
}
