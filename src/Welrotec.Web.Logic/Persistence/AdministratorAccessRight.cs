/*
 * Builds the administrator access right's feature lists. PopulateDefaultFeatureSet creates the
 * full list, stores it in the inherited featureSets under PrivilegeType.All and returns it.
 * PopulateFeatureSets then reads that All entry to derive the Write, ServerConfigure and Admin
 * sets, so it must run after the default set has been populated. One top-level entry, the
 * operators Configure feature, carries seven dependent features of its own.
 */
using System.Collections.Generic;
using Welrotec.Web.Data.ViewModels;

namespace Welrotec.Web.Logic.Persistence
{
    public class AdministratorAccessRight : BaseAccessRight
    {
        public AdministratorAccessRight()
            :
                base("CMCompliance")
        {
        }

        /// <summary>
        /// The returned list holds five top-level entries: Configure on this right's own Name at
        /// Write, three single ServerConfigure features on separate resources, and the operators
        /// entry built below.
        /// </summary>
        public override List<AccessFeature> PopulateDefaultFeatureSet()
        {
            var featureSet = new List<AccessFeature>();

            featureSet.Add(AccessRightHelper.Configure(Name, PrivilegeType.Write));
            featureSet.Add(AccessRightHelper.Configure("CMCurrency", PrivilegeType.ServerConfigure));
            featureSet.Add(AccessRightHelper.List("CMTasks", PrivilegeType.ServerConfigure));
            featureSet.Add(AccessRightHelper.Execute("CMAdvTasks", PrivilegeType.ServerConfigure));
            var operatorFeature = AccessRightHelper.Configure("CMOperators", PrivilegeType.ServerConfigure);
            // The seven operations on CMOperators are nested under the Configure feature through
            // DependentAccessFeatures rather than added to featureSet, so they do not raise the
            // top-level count above five.
            operatorFeature.DependentAccessFeatures = new List<AccessFeature>
                                                        {
                                                            AccessRightHelper.Read("CMOperators", PrivilegeType.ServerConfigure),
                                                        AccessRightHelper.Modify("CMOperators", PrivilegeType.ServerConfigure),
                                                        AccessRightHelper.Create("CMOperators", PrivilegeType.ServerConfigure),
                                                        AccessRightHelper.Delete("CMOperators", PrivilegeType.ServerConfigure),
                                                        AccessRightHelper.List("CMOperators", PrivilegeType.ServerConfigure),
                                                        AccessRightHelper.Execute("CMOperators", PrivilegeType.ServerConfigure),
                                                        AccessRightHelper.Transfer("CMOperators", PrivilegeType.ServerConfigure),
                                                        };
            featureSet.Add(operatorFeature);
            // PopulateFeatureSets relies on this registration. The same list instance is stored
            // and returned, so edits a caller makes to the returned list also appear under All.
            featureSets.Add(PrivilegeType.All, featureSet);

            return featureSet;
        }

        /// <summary>
        /// Every derived set is selected from featureSets[PrivilegeType.All], so
        /// PopulateDefaultFeatureSet must already have registered that key.
        /// </summary>
        public override void PopulateFeatureSets()
        {
            featureSets.Add(PrivilegeType.Write, AccessRightUtil.SelectFeaturesByPrivilege(featureSets[PrivilegeType.All], PrivilegeType.Write));
            featureSets.Add(PrivilegeType.ServerConfigure, AccessRightUtil.SelectFeaturesByPrivilege(featureSets[PrivilegeType.All], PrivilegeType.ServerConfigure));
            featureSets.Add(PrivilegeType.Admin, AccessRightUtil.SelectFeaturesByPrivilege(featureSets[PrivilegeType.All], PrivilegeType.Admin));
        }
    }
}
