/*
 * Builds the reporting-portal access right, whose feature names come from activated product roles
 * rather than fixed strings. SupportedPrivilegeTypes decides which privileges apply.
 * PopulateDefaultFeatureSet maps each privilege to a role, uses that role's first resource as the
 * feature name, and stores the result under All. PopulateFeatureSets then derives one set for each
 * supported privilege, plus Admin, from that All list.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Welrotec.Web.Data.ViewModels;
using GalveTix.Compliance;
using GalveTix.Compliance.Database.API.Cognos;

namespace Welrotec.Web.Logic.Persistence
{
    public class BusinessReportingPortalAccessRight : BaseAccessRight
    {
        public BusinessReportingPortalAccessRight()
            : base("Cognos")
        {
        }

        public static ICollection<PrivilegeType> SupportedPrivilegeTypes
        {
            get
            {
                // The list is rebuilt on every read: it always holds Execute, and holds Transfer
                // as well only when ComplianceIdentity.IsSaasUser is false. Both populate methods
                // read the property separately, so their results agree only while IsSaasUser
                // returns the same value.
                var supportedPrivilegeTypes = new List<PrivilegeType>
                {
                    PrivilegeType.Execute,
                };

                if (!ComplianceIdentity.IsSaasUser)
                {
                    supportedPrivilegeTypes.Add(PrivilegeType.Transfer);
                }

                // The read-only wrapper stops callers from adding privileges to the returned
                // collection.
                return new ReadOnlyCollection<PrivilegeType>(supportedPrivilegeTypes);
            }
        }

        public override List<AccessFeature> PopulateDefaultFeatureSet()
        {
            var featureSet = new List<AccessFeature>();
            foreach (PrivilegeType privilegeType in SupportedPrivilegeTypes)
            {
                CognosRoleType roleType = AccessRightUtil.s_CognosPrivilegeTypeToRoleType[privilegeType];
                ICognosRole cognosRole = GalveTix.Compliance.Database.API.ProductActivation.Instance.CognosRoleActivation[roleType];
                // The role must expose at least one resource, because First() throws on an empty
                // sequence. For example, a non-SaaS user gets two features here, Execute and
                // Transfer, each named after its role's first resource.
                featureSet.Add(AccessRightHelper.Execute(cognosRole.Resources.First(), privilegeType));
            }
            featureSets.Add(PrivilegeType.All, featureSet);
            return featureSet;
        }

        public override void PopulateFeatureSets()
        {
            foreach (var featureType in SupportedPrivilegeTypes)
            {
                featureSets.Add(featureType, AccessRightUtil.SelectFeaturesByPrivilege(featureSets[PrivilegeType.All], featureType));
            }

            featureSets.Add(PrivilegeType.Admin, AccessRightUtil.SelectFeaturesByPrivilege(featureSets[PrivilegeType.All], PrivilegeType.Admin));
        }
    }
}
