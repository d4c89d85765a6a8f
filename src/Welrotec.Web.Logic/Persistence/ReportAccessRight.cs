/*
 * Builds the reporting access right's All list of three features: List on its own Name at Write,
 * and Modify at ServerConfigure on CMCustomViews and on CMViews. It then stores the list under
 * PrivilegeType.All and returns the same instance.
 */
using System.Collections.Generic;
using Welrotec.Web.Data.ViewModels;

namespace Welrotec.Web.Logic.Persistence
{
    public class ReportAccessRight : BaseAccessRight
    {
        public ReportAccessRight()
            :
                base("CMReporting")
        {
        }

        public override List<AccessFeature> PopulateDefaultFeatureSet()
        {
            var featureSet = new List<AccessFeature>();
            featureSet.Add(AccessRightHelper.List(Name, PrivilegeType.Write));
            featureSet.Add(AccessRightHelper.Modify("CMCustomViews", PrivilegeType.ServerConfigure));
            featureSet.Add(AccessRightHelper.Modify("CMViews", PrivilegeType.ServerConfigure));
            featureSets.Add(PrivilegeType.All, featureSet);
            return featureSet;
        }
    }
}
