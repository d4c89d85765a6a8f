/*
 * Builds the users access right's All list of six features on its own Name: List, Read, Modify,
 * Create, Delete and Configure, none of them given an explicit privilege. It then stores the list
 * under PrivilegeType.All in the inherited featureSets and returns that same list instance.
 */
using System.Collections.Generic;
using Welrotec.Web.Data.ViewModels;

namespace Welrotec.Web.Logic.Persistence
{
    public class UserAccessRight : BaseAccessRight
    {
        public UserAccessRight()
            :
                base("EntUsers")
        {
        }

        public override List<AccessFeature> PopulateDefaultFeatureSet()
        {
            var featureSet = new List<AccessFeature>();
            featureSet.Add(AccessRightHelper.List(Name));
            featureSet.Add(AccessRightHelper.Read(Name));
            featureSet.Add(AccessRightHelper.Modify(Name));
            featureSet.Add(AccessRightHelper.Create(Name));
            featureSet.Add(AccessRightHelper.Delete(Name));
            featureSet.Add(AccessRightHelper.Configure(Name));
            featureSets.Add(PrivilegeType.All, featureSet);

            return featureSet;
        }
    }
}
