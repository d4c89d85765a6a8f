/*
 * Gives several enterprise group kinds one shared access-right shape. EnterpriseGroupAccessRight
 * takes the group type as its base name, and the four subclasses differ only in the fixed string
 * they pass to it. Each kind gets List, Create, Modify and Delete features on its Name, stored
 * under PrivilegeType.All.
 */
using System.Collections.Generic;
using Welrotec.Web.Data.ViewModels;

namespace Welrotec.Web.Logic.Persistence
{
    public class EnterpriseGroupAccessRight : BaseAccessRight
    {
        /// <summary>
        /// groupType is passed to the base unchanged; every subclass here supplies a literal.
        /// </summary>
        public EnterpriseGroupAccessRight(string groupType)
            :
                base(groupType)
        {
        }

        public override List<AccessFeature> PopulateDefaultFeatureSet()
        {
            var featureSet = new List<AccessFeature>();
            // No Read feature is added, unlike the contract, user and vendor rights.
            featureSet.Add(AccessRightHelper.List(Name));
            featureSet.Add(AccessRightHelper.Create(Name));
            featureSet.Add(AccessRightHelper.Modify(Name));
            featureSet.Add(AccessRightHelper.Delete(Name));
            featureSets.Add(PrivilegeType.All, featureSet);
            return featureSet;
        }
    }

    public class LocationAccessRight : EnterpriseGroupAccessRight
    {
        public LocationAccessRight()
            : base("EntLocations")
        {
        }
    }

    public class CorporateUnitAccessRight : EnterpriseGroupAccessRight
    {
        public CorporateUnitAccessRight()
            : base("EntCorpStruct")
        {
        }
    }

    public class CostCenterAccessRight : EnterpriseGroupAccessRight
    {
        public CostCenterAccessRight()
            : base("EntCostCenters")
        {
        }
    }

    public class CategoriesAccessRight : EnterpriseGroupAccessRight
    {
        public CategoriesAccessRight()
            : base("EntCategories")
        {
        }
    }
}
