/*
 * Builds the roles access right's All list: List, Create, Modify and Delete on its own Name with
 * no explicit privilege, plus Modify at ServerConfigure on the separate Security resource. The
 * list is stored under PrivilegeType.All in the inherited featureSets and returned as the same
 * instance.
 */
using System.Collections.Generic;
using Welrotec.Web.Data.ViewModels;

namespace Welrotec.Web.Logic.Persistence
{
    public class RoleAccessRight : BaseAccessRight
    {
        public RoleAccessRight()
            :
                base("EntRoles")
        {
        }

        public override List<AccessFeature> PopulateDefaultFeatureSet()
        {
            var featureSet = new List<AccessFeature>();
            featureSet.Add(AccessRightHelper.List(Name));
            featureSet.Add(AccessRightHelper.Create(Name));
            featureSet.Add(AccessRightHelper.Modify(Name));
            featureSet.Add(AccessRightHelper.Modify("Security", PrivilegeType.ServerConfigure));
            featureSet.Add(AccessRightHelper.Delete(Name));
            featureSets.Add(PrivilegeType.All, featureSet);

            return featureSet;
        }
    }
}
