/*
 * Builds role access-right models by taking the default rights from RoleAccessRights and
 * overlaying stored rights, current models or flat feature rows. Each source is turned into a
 * per-feature AccessFeatureState, which GetSelectedPrivilege collapses into one PrivilegeType per
 * right. The right named by BusinessReportingPortalAccessRightName is decided differently: by how
 * many distinct Cognos roles its granted features map to, using static lookups built from
 * ProductActivation when the type is first used. SelectFeaturesByPrivilege and GetAccessRight go
 * the other way, from a privilege to feature states or to a concrete access-right object.
 */
using System.Collections.Generic;
using System.Linq;
using GalveTix.Compliance.Database.API;
using GalveTix.Compliance.Database.API.Cognos;
using Welrotec.Web.Data.ViewModels;

namespace Welrotec.Web.Logic.Persistence
{
    public class AccessRightUtil
    {
        /// <summary>
        /// Serves two purposes: it is the case label in GetAccessRight, and the name that makes
        /// GetSelectedPrivilege use Cognos role counting instead of the minimum-privilege rules.
        /// </summary>
        public const string BusinessReportingPortalAccessRightName = "Cognos";

        /// <summary>
        /// Only these three privilege types map to Cognos roles. GetAccessLevel(PrivilegeType,
        /// AccessFeature) checks this map first and falls back to the minimum-privilege comparison
        /// for any other type.
        /// </summary>
        public static readonly IDictionary<PrivilegeType, CognosRoleType> s_CognosPrivilegeTypeToRoleType =
            new Dictionary<PrivilegeType, CognosRoleType>
                {
                    { PrivilegeType.Author, CognosRoleType.Author },
                    { PrivilegeType.Consumer, CognosRoleType.Consumer },
                    { PrivilegeType.Executor, CognosRoleType.Executor }
                };

        /// <summary>
        /// Inverse of the map above. ToDictionary throws on duplicate keys, so the role values in
        /// the forward map must stay distinct.
        /// </summary>
        public static readonly IDictionary<CognosRoleType, PrivilegeType> s_CognosRoleTypeToPrivilegeType =
           s_CognosPrivilegeTypeToRoleType.ToDictionary(x => x.Value, x => x.Key);

        /// <summary>
        /// Flattens each activated Cognos role's resource list into resource-to-role pairs. This
        /// runs during type initialization. A resource listed under two roles makes ToDictionary
        /// throw there, so no resource name may appear under more than one role.
        /// </summary>
        public static readonly IDictionary<string, CognosRoleType> s_CognosResourceNameToRoleType = ProductActivation.Instance.CognosRoleActivation.SelectMany(role => role.Value.Resources,
                                                                                                        (role, resource) => new KeyValuePair<string, CognosRoleType>(resource, role.Key))
                                                                                                        .ToDictionary(x => x.Key, x => x.Value);
        /// <summary>
        /// Starts from fresh defaults and returns them unchanged when there are no saved rows.
        /// Otherwise it recomputes each right's privilege from the saved rows. Only a Denied result
        /// also stores the per-feature list, because any other privilege can be rebuilt from its
        /// level alone.
        /// </summary>
        public static IEnumerable<AccessRight> GetFeatureInformation(RightInfoCollection savedRights)
        {
            var defaultSavedRights = RoleAccessRights.GetDefaultRoleAccessRights();
            if (savedRights == null || savedRights.Count == 0)
                return defaultSavedRights;

            // Rows for the "CMEnterprise" resource are excluded. The rest are keyed by RightName,
            // which is matched against feature Name, and ToDictionary throws if two remaining rows
            // share a RightName.
            var rightTable = savedRights.Where(right => right.ResourceName != "CMEnterprise").ToDictionary(right => right.RightName);

            foreach (var accessRight in defaultSavedRights)
            {
                // The NoAccess feature set is used as the full feature catalogue of a right.
                // Rights without one keep their default privilege.
                if (accessRight.FeatureSets == null || !accessRight.FeatureSets.ContainsKey(PrivilegeType.NoAccess) ||
                    !accessRight.FeatureSets[PrivilegeType.NoAccess].Any()) continue;
                // Select is deferred, so each enumeration of customFeatures builds new
                // AccessFeature objects. This happens once inside GetSelectedPrivilege and again
                // whenever the stored Denied set is read.
                var customFeatures = accessRight.FeatureSets[PrivilegeType.NoAccess].
                    Select(feature => new AccessFeature
                    {
                        AccessLevel = GetAccessLevel(rightTable, feature.Name),
                        ActionClass = feature.ActionClass,
                        DisplayName = feature.DisplayName,
                        GroupName = feature.GroupName,
                        MinimumPrivilegeType = feature.MinimumPrivilegeType,
                        Name = feature.Name,
                        ResourceName = feature.ResourceName,
                        DependentAccessFeatures = feature.DependentAccessFeatures
                    });
                accessRight.PrivilegeType = GetSelectedPrivilege(customFeatures, accessRight.Name == BusinessReportingPortalAccessRightName);
                if (accessRight.PrivilegeType == PrivilegeType.Denied)
                    accessRight.FeatureSets[PrivilegeType.Denied] = customFeatures;
            }

            return defaultSavedRights;
        }

        /// <summary>
        /// Overlays current models onto fresh defaults by Name. A missing match or NoAccess leaves
        /// the default right as it is. A plain privilege is copied over. Denied is applied only
        /// when the current right has custom features; otherwise the default is kept.
        /// </summary>
        public static IEnumerable<AccessRight> GetFeatureInformation(IEnumerable<AccessRight> currentAccessRights)
        {
            var defaultAccessRights = RoleAccessRights.GetDefaultRoleAccessRights();

            if (currentAccessRights == null || !currentAccessRights.Any()) return defaultAccessRights;

            foreach (var accessRight in defaultAccessRights)
            {
                // If several current rights share a name, only the first is used.
                var rights = (from right in currentAccessRights where right.Name == accessRight.Name select right)
                                                .FirstOrDefault();
                if (rights != null && rights.PrivilegeType != PrivilegeType.NoAccess)
                {
                    if (rights.PrivilegeType == PrivilegeType.Denied)
                    {
                        if (rights.CustomFeatureSet.Any())
                        {
                            // The inner join on Name keeps only features present in both sets. It
                            // takes AccessLevel from the current feature and every other field
                            // from the default. It assumes the default right has a Denied feature
                            // set.
                            var customFeatures = accessRight.FeatureSets[PrivilegeType.Denied]
                                .Join(rights.CustomFeatureSet, defaultFeature => defaultFeature.Name,
                                    currentFeature => currentFeature.Name, (defaultFeature, currentFeature) =>
                                    new AccessFeature
                                    {
                                        AccessLevel = currentFeature.AccessLevel,
                                        ActionClass = defaultFeature.ActionClass,
                                        DisplayName = defaultFeature.DisplayName,
                                        GroupName = defaultFeature.GroupName,
                                        MinimumPrivilegeType = defaultFeature.MinimumPrivilegeType,
                                        Name = defaultFeature.Name,
                                        ResourceName = defaultFeature.ResourceName,
                                        DependentAccessFeatures = defaultFeature.DependentAccessFeatures
                                    });
                            accessRight.PrivilegeType = PrivilegeType.Denied;
                            accessRight.FeatureSets[PrivilegeType.Denied] = customFeatures;
                        }
                    }
                    else
                        accessRight.PrivilegeType = rights.PrivilegeType;
                }
            }
            return defaultAccessRights;
        }

        /// <summary>
        /// Maps a saved row to a state: no row gives Undefined, IsDenied gives Deny, and anything
        /// else gives Grant.
        /// </summary>
        private static AccessFeatureState GetAccessLevel(Dictionary<string, RightInfo> rightTable, string featureName)
        {
            return !rightTable.ContainsKey(featureName)
                ? AccessFeatureState.Undefined
                : rightTable[featureName].IsDenied
                ? AccessFeatureState.Deny
                : AccessFeatureState.Grant;
        }

        /// <summary>
        /// View-row counterpart: no row gives Undefined, IsAllowed gives Grant, and otherwise Deny.
        /// </summary>
        private static AccessFeatureState GetAccessLevel(Dictionary<string, AccessFeatureView> featureTable, string featureName)
        {
            return !featureTable.ContainsKey(featureName)
                ? AccessFeatureState.Undefined
                : featureTable[featureName].IsAllowed
                ? AccessFeatureState.Grant
                : AccessFeatureState.Deny;
        }

        /// <summary>
        /// Any Deny gives Denied, and no Grant gives NoAccess. Otherwise the granted features must
        /// form a clean tier: the highest minimum privilege among granted features must be below
        /// the lowest minimum among undefined ones. For example, if granted minimums have
        /// underlying values 1 and 2 and the only undefined one has 3, then 2 &lt; 3 and the
        /// level-2 privilege is returned. An undefined feature at 2 would give Denied.
        /// </summary>
        private static PrivilegeType GetSelectedPrivilege(IEnumerable<AccessFeature> features,
                                                          bool isBusinessReportingPortal)
        {
            // Indexing a lookup by a missing key returns an empty sequence rather than throwing,
            // so the checks below work even when a state is absent.
            var featureBasedOnAccessLevel = features.ToLookup(feature => feature.AccessLevel);
            if (isBusinessReportingPortal)
            {
                // For the portal only granted features count. Deny and Undefined features do not
                // affect the result.
                return GetBusinessReportingPortalSelectedPrivilege(featureBasedOnAccessLevel[AccessFeatureState.Grant]);
            }
            if (featureBasedOnAccessLevel[AccessFeatureState.Deny].Any())
                return PrivilegeType.Denied;

            if (!featureBasedOnAccessLevel[AccessFeatureState.Grant].Any())
                return PrivilegeType.NoAccess;

            var maxPrivilegeAllowed =
                featureBasedOnAccessLevel[AccessFeatureState.Grant].Max(feature => feature.MinimumPrivilegeType);
            // With no undefined features the bound is Denied itself, so the granted maximum must
            // still sort below Denied in the enum's order.
            var minPrivilegeDenied =
                featureBasedOnAccessLevel[AccessFeatureState.Undefined].Any() ?
                featureBasedOnAccessLevel[AccessFeatureState.Undefined].Min(feature => feature.MinimumPrivilegeType)
                : PrivilegeType.Denied;

            return maxPrivilegeAllowed < minPrivilegeDenied ? maxPrivilegeAllowed : PrivilegeType.Denied;
        }

        private static PrivilegeType GetBusinessReportingPortalSelectedPrivilege(IEnumerable<AccessFeature> selectedFeatures)
        {
            // Maps each granted feature's resource to its Cognos role and counts the distinct
            // roles. For example, two granted features whose resources both belong to the Consumer
            // role give Consumer, while one Author and one Consumer resource give Denied. A
            // resource missing from the map throws KeyNotFoundException.
            var privileges = selectedFeatures.Select(feature => s_CognosResourceNameToRoleType[feature.ResourceName]).Distinct();

            // The deferred Distinct sequence is enumerated once by Count() and again by First().
            switch (privileges.Count())
            {
                case 0:
                    return PrivilegeType.NoAccess;

                case 1:
                    return s_CognosRoleTypeToPrivilegeType[privileges.First()];

                default:
                    return PrivilegeType.Denied;
            }
        }

        /// <summary>
        /// Turns flat feature rows, which may repeat a feature per role or scope, into one view per
        /// default right. Rows are merged per name and allowed flag, one merged row is chosen per
        /// name, and then each right's privilege and feature views are derived as in the
        /// saved-rights overload.
        /// </summary>
        public static IEnumerable<AccessRightView> GetFeatureInformationForView(IEnumerable<AccessFeatureView> accountRights)
        {
            var defaultAccessRights = RoleAccessRights.GetDefaultRoleAccessRights();
            var groupedAccountRights =
                accountRights.GroupBy(feature => new
                {
                    feature.Name,
                    feature.IsAllowed
                }).Select(grp => grp);
            var accessFeatures = new List<AccessFeatureView>();
            foreach (var groupedAccountRight in groupedAccountRights)
            {
                var rights = groupedAccountRight.ToList();
                if (rights == null || rights.Count() == 0) continue;
                var rightView = rights[0];

                // Role and EnterpriseScope join the non-empty values of all rows in the group as
                // comma-separated lists.
                accessFeatures.Add(new AccessFeatureView
                {
                    Name = rightView.Name,
                    DisplayName = Properties.Resources.ResourceManager.GetString(string.Format("RightsFeatures_{0}", rightView.Name)),
                    Role = string.Join(", ", (rights.Where(feature => !string.IsNullOrEmpty(feature.Role))).Select(feature => feature.Role).ToArray()),
                    IsAllowed = rightView.IsAllowed,
                    EnterpriseScope = string.Join(", ", (rights.Where(feature => !string.IsNullOrEmpty(feature.EnterpriseScope))).Select(feature => feature.EnterpriseScope).ToArray()),
                    GroupName = rightView.GroupName
                });
            }
            // Ordering by IsAllowed puts false before true. When a feature has both allowed and
            // disallowed rows, the disallowed merged row is kept, so a deny anywhere wins, and its
            // roles and scopes are the ones shown.
            var featureTable = accessFeatures.GroupBy(feature => feature.Name)
                .ToDictionary(grp => grp.Key, grp => grp.OrderBy(feature => feature.IsAllowed).First());
            var accountRightViewModel = new List<AccessRightView>();
            foreach (var accessRight in defaultAccessRights)
            {
                // Unlike the other overloads, rights without a NoAccess catalogue are left out of
                // the returned list entirely rather than returned with defaults.
                if (accessRight.FeatureSets == null || !accessRight.FeatureSets.ContainsKey(PrivilegeType.NoAccess) ||
                    !accessRight.FeatureSets[PrivilegeType.NoAccess].Any()) continue;
                var customFeatures = accessRight.FeatureSets[PrivilegeType.NoAccess].
                    Select(feature => new AccessFeature
                    {
                        AccessLevel = GetAccessLevel(featureTable, feature.Name),
                        ActionClass = feature.ActionClass,
                        DisplayName = feature.DisplayName,
                        GroupName = feature.GroupName,
                        MinimumPrivilegeType = feature.MinimumPrivilegeType,
                        Name = feature.Name,
                        ResourceName = feature.ResourceName,
                        DependentAccessFeatures = feature.DependentAccessFeatures
                    });
                var accessRightView = new AccessRightView();
                {
                    accessRightView.Name = accessRight.Name;
                    accessRightView.DisplayName = accessRight.DisplayName;
                    accessRightView.PrivilegeType = GetSelectedPrivilege(customFeatures, accessRight.Name == BusinessReportingPortalAccessRightName);
                    // This is deferred as well and re-runs customFeatures when enumerated. Deny
                    // and Undefined both show as not allowed, and features with no merged row get
                    // empty Role and EnterpriseScope.
                    accessRightView.FeatureSet =
                        customFeatures.Select(
                            feature =>
                            new AccessFeatureView
                                {
                                    DisplayName = feature.DisplayName,
                                    EnterpriseScope = featureTable.ContainsKey(feature.Name) ? featureTable[feature.Name].EnterpriseScope : string.Empty,
                                    GroupName = feature.GroupName,
                                    IsAllowed = feature.AccessLevel == AccessFeatureState.Grant,
                                    Name = feature.Name,
                                    Role = featureTable.ContainsKey(feature.Name) ? featureTable[feature.Name].Role : string.Empty
                                });
                    accountRightViewModel.Add(accessRightView);
                };
            }
            return accountRightViewModel;
        }

        /// <summary>
        /// Null or empty input gives a new empty list. Otherwise each feature is copied with its
        /// AccessLevel recomputed for the given privilege.
        /// </summary>
        public static List<AccessFeature> SelectFeaturesByPrivilege(IEnumerable<AccessFeature> features, PrivilegeType privilegeType)
        {
            if (features == null || features.Count() == 0) return new List<AccessFeature>();

            return
                features.Select(
                    feature =>
                    new AccessFeature
                        {
                            AccessLevel = GetAccessLevel(privilegeType, feature),
                            ActionClass = feature.ActionClass,
                            DisplayName = feature.DisplayName,
                            GroupName = feature.GroupName,
                            MinimumPrivilegeType = feature.MinimumPrivilegeType,
                            Name = feature.Name,
                            ResourceName = feature.ResourceName,
                            DependentAccessFeatures = feature.DependentAccessFeatures
                        }).ToList();
        }

        /// <summary>
        /// Never returns Deny, only Grant or Undefined. A Cognos privilege grants the features
        /// whose resource is in that role's activated list. Denied leaves every feature Undefined.
        /// Any other privilege grants the features whose minimum is at or below it in enum order.
        /// </summary>
        private static AccessFeatureState GetAccessLevel(PrivilegeType privilegeType, AccessFeature feature)
        {
            var accessLevel = AccessFeatureState.Undefined;

            if (s_CognosPrivilegeTypeToRoleType.ContainsKey(privilegeType))
            {
                var cognosRole = s_CognosPrivilegeTypeToRoleType[privilegeType];
                ICognosRole cognosRoleActivation = ProductActivation.Instance.CognosRoleActivation[cognosRole];
                accessLevel = cognosRoleActivation.Resources.Contains(feature.ResourceName)
                    ? AccessFeatureState.Grant
                    : AccessFeatureState.Undefined;
            }
            else if (privilegeType != PrivilegeType.Denied)
            {
                accessLevel = feature.MinimumPrivilegeType <= privilegeType ? AccessFeatureState.Grant : AccessFeatureState.Undefined;
            }

            return accessLevel;
        }

        /// <summary>
        /// Dispatches on the exact, case-sensitive right name to the matching access-right class.
        /// An unknown or null name falls to the default case and yields a bare AccessRight.
        /// </summary>
        public static AccessRight GetAccessRight(string accessRightName, PrivilegeType privilegeType)
        {
            switch (accessRightName)
            {
                case "CMLicenses": return new LicenseAccessRight().GetAccessRight(privilegeType);
                case "CMApplications": return new ApplicationAccessRight().GetAccessRight(privilegeType);
                case "SAP": return new SapAccessRight().GetAccessRight(privilegeType);
                case "SAPLicensePos": return new SapLicensePositionAccessRight().GetAccessRight(privilegeType);
                case "SAPOptimization": return new SapOptimisationAccessRight().GetAccessRight(privilegeType);
                case "SAPAnalysisTools": return new SapAnalysisToolsAccessRight().GetAccessRight(privilegeType);
                case "SAPConfiguration": return new SapConfigurationAccessRight().GetAccessRight(privilegeType);
                case "CMAssets": return new HardwareAssetAccessRight().GetAccessRight(privilegeType);
                case "EntComputers": return new DeviceAccessRight().GetAccessRight(privilegeType);
                case "CMDiscDevices": return new DiscoveryDeviceAccessRight().GetAccessRight(privilegeType);
                case "CMPurchaseOrders": return new PurchaseAccessRight().GetAccessRight(privilegeType);
                case "CMContracts": return new ContractAccessRight().GetAccessRight(privilegeType);
                case "CMVendors": return new VendorAccessRight().GetAccessRight(privilegeType);
                case "EntUsers": return new UserAccessRight().GetAccessRight(privilegeType);
                case "CMReporting": return new ReportAccessRight().GetAccessRight(privilegeType);
                case BusinessReportingPortalAccessRightName: return new BusinessReportingPortalAccessRight().GetAccessRight(privilegeType);
                case "EntLocations": return new LocationAccessRight().GetAccessRight(privilegeType);
                case "EntCorpStruct": return new CorporateUnitAccessRight().GetAccessRight(privilegeType);
                case "EntCostCenters": return new CostCenterAccessRight().GetAccessRight(privilegeType);
                case "EntCategories": return new CategoriesAccessRight().GetAccessRight(privilegeType);
                case "EntRoles": return new RoleAccessRight().GetAccessRight(privilegeType);
                case "CMCompliance": return new AdministratorAccessRight().GetAccessRight(privilegeType);
                case "CMInvImport": return new ImportAccessRight().GetAccessRight(privilegeType);
                default: return new AccessRight();
            }
        }

    }
}
