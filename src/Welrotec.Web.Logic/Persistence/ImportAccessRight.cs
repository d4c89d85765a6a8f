/*
 * Builds the import access right as two Configure features at ServerConfigure, one for
 * CMBusinessImport and one for CMInvImport. Each carries seven dependent features covering Read,
 * Modify, Create, Delete, List, Execute and Transfer on the same resource.
 * PopulateDefaultFeatureSet stores that two-entry list under PrivilegeType.All.
 * PopulateFeatureSets reads the list back to derive the ServerConfigure and Admin sets, so it must
 * be called after the default set exists.
 */
using System.Collections.Generic;
using Welrotec.Web.Data.ViewModels;

namespace Welrotec.Web.Logic.Persistence
{
    public class ImportAccessRight : BaseAccessRight
    {
        public ImportAccessRight()
            :
                base("CMInvImport")
        {
        }

        public override List<AccessFeature> PopulateDefaultFeatureSet()
        {
            var featureSet = new List<AccessFeature>();
            // The top-level list holds only the two Configure entries. Their dependents hang off
            // each entry through DependentAccessFeatures and are never added to featureSet
            // directly.
            var dataFeedFeature = AccessRightHelper.Configure("CMBusinessImport", PrivilegeType.ServerConfigure);
            dataFeedFeature.DependentAccessFeatures = new List<AccessFeature>
                                                          {
                                                              AccessRightHelper.Read("CMBusinessImport", PrivilegeType.ServerConfigure),
                                                              AccessRightHelper.Modify("CMBusinessImport", PrivilegeType.ServerConfigure),
                                                              AccessRightHelper.Create("CMBusinessImport", PrivilegeType.ServerConfigure),
                                                              AccessRightHelper.Delete("CMBusinessImport", PrivilegeType.ServerConfigure),
                                                              AccessRightHelper.List("CMBusinessImport", PrivilegeType.ServerConfigure),
                                                              AccessRightHelper.Execute("CMBusinessImport", PrivilegeType.ServerConfigure),
                                                              AccessRightHelper.Transfer("CMBusinessImport", PrivilegeType.ServerConfigure)
                                                          }; 
            featureSet.Add(dataFeedFeature);
            // This literal matches the value the constructor passes to the base, but Name is not
            // used here, so changing one string does not change the other.
            var inventoryFeedFeature = AccessRightHelper.Configure("CMInvImport", PrivilegeType.ServerConfigure);
            inventoryFeedFeature.DependentAccessFeatures = new List<AccessFeature>
                                                               {
                                                                   AccessRightHelper.Read("CMInvImport", PrivilegeType.ServerConfigure),
                                                                   AccessRightHelper.Modify("CMInvImport", PrivilegeType.ServerConfigure),
                                                                   AccessRightHelper.Create("CMInvImport", PrivilegeType.ServerConfigure),
                                                                   AccessRightHelper.Delete("CMInvImport", PrivilegeType.ServerConfigure),
                                                                   AccessRightHelper.List("CMInvImport", PrivilegeType.ServerConfigure),
                                                                   AccessRightHelper.Execute("CMInvImport", PrivilegeType.ServerConfigure),
                                                                   AccessRightHelper.Transfer("CMInvImport", PrivilegeType.ServerConfigure)
                                                               };
            featureSet.Add(inventoryFeedFeature);
            // The same list instance is stored and returned, so later edits to the returned list
            // show up under All.
            featureSets.Add(PrivilegeType.All, featureSet);
            return featureSet;
        }

        public override void PopulateFeatureSets()
        {
            // The All list is read once into accessFeatures. Only ServerConfigure and Admin sets
            // are derived from it; unlike the administrator right, no Write set is derived.
            var accessFeatures = featureSets[PrivilegeType.All];
            featureSets.Add(PrivilegeType.ServerConfigure, AccessRightUtil.SelectFeaturesByPrivilege(accessFeatures, PrivilegeType.ServerConfigure));
            featureSets.Add(PrivilegeType.Admin, AccessRightUtil.SelectFeaturesByPrivilege(accessFeatures, PrivilegeType.Admin));
        }
    }
}
