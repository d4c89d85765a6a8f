using System.Collections.Generic;

namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// An area of the product as an account has it.
    /// </summary>
    public class AccessRightView
    {
        public string Name { get; set; }

        public string DisplayName { get; set; }

        public PrivilegeType PrivilegeType { get; set; }

        public IEnumerable<AccessFeatureView> FeatureSet { get; set; }
    }
}
