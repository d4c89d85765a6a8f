/*
 * Tests the roles service and its persistence strategy within admin requests: creating, loading,
 * renaming, copying, listing and deleting roles; ownership scopes tied to location and
 * corporate-unit groups; operator counts; protection of the administrator role; and how access
 * rights expand into features for each privilege. NewRole creates and saves a role carrying one
 * access right through RoleEditPersistenceStrategy. GrantedFeatures and SavedFeatures then compare
 * what AccessRightUtil says a privilege grants with the rights CoreImpl reads back for the role.
 * Several checks rest on the licence offering no access right, so loaded and refreshed roles show
 * an empty right list while the stored rights remain.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using GalveTix.Compliance.Database.API;
using GalveTix.Compliance.Logic.Core.Impl;
using GalveTix.Database.Xpo;
using Welrotec.Web.Data.ViewModels;
using Welrotec.Web.Logic.Example;
using Welrotec.Web.Logic.Persistence;
using Welrotec.Web.Logic.Services;
using Welrotec.Web.Logic.Services.Roles;
using Xunit;

namespace Welrotec.Web.Logic.Tests
{
    public class RoleTests
    {
        /// <summary>
        /// The names of the access rights that AccessRightUtil makes by name.
        /// </summary>
        private static readonly string[] s_RightNames =
        {
            "CMLicenses", "CMApplications", "SAP", "SAPLicensePos", "SAPOptimization", "SAPAnalysisTools", "SAPConfiguration",
            "CMAssets", "EntComputers", "CMDiscDevices", "CMPurchaseOrders", "CMContracts", "CMVendors", "EntUsers", "CMReporting",
            "EntLocations", "EntCorpStruct", "EntCostCenters", "EntCategories", "EntRoles", "CMCompliance", "CMInvImport"
        };

        [Fact]
        public void RolesAreCreatedLoadedUpdatedListedAndDeleted()
        {
            using (WebHost.BeginRequest("admin"))
            {
                IRolesService roles = WebHost.Resolve<ILogic>().Roles;
                var strategy = WebHost.Resolve<RoleEditPersistenceStrategy>();
                // Two roles are saved, each with one right: CMVendors read-only and
                // CMPurchaseOrders write-public.
                RoleEditModel auditors = NewRole(strategy, "Role Tests Auditors", "Read the vendors", "CMVendors", PrivilegeType.ReadOnly);
                RoleEditModel buyers = NewRole(strategy, "Role Tests Buyers", "Buy", "CMPurchaseOrders", PrivilegeType.WritePublic);

                var groups = WebHost.Resolve<ILogic>().EnterpriseGroups;
                // As the paths checked further down show, parent group 1 heads the Locations tree
                // and parent group 2 heads Corporate Units.
                var bristol = new GroupTreeEditModel { ParentGroupID = 1, TreeName = "Role Tests Bristol" };
                var finance = new GroupTreeEditModel { ParentGroupID = 2, TreeName = "Role Tests Finance" };
                // AddGroup fills in GroupID on each model, and that ID is used below to fetch the
                // group's TreeKey.
                groups.AddGroup(bristol);
                groups.AddGroup(finance);

                RoleEditModel loaded = strategy.Load(auditors.RoleID);
                loaded.RoleName = "Role Tests Readers";
                loaded.RoleAccessRights = new List<AccessRight> { new AccessRight { Name = "CMVendors", PrivilegeType = PrivilegeType.WritePublic } };
                // Ownership refers to the groups by their TreeKey values, not by their IDs.
                loaded.Ownership.LocationGroupExID = groups.GetGroup(bristol.GroupID).TreeKey;
                loaded.Ownership.CorporateUnitGroupExID = groups.GetGroup(finance.GroupID).TreeKey;
                roles.SaveRole(loaded);
                // Passing true loads a copy of the buyers role: the copy has RoleID 0 and
                // CopiedGroupId set to the source, as checked below.
                RoleEditModel copy = roles.GetModelForEdit(buyers.RoleID, true);

                // The name change is saved while the description set at creation is kept.
                Assert.Equal(new[] { "Role Tests Readers", "Read the vendors" }, new[] { roles.GetModelForEdit(auditors.RoleID, false).RoleName, loaded.Description });
                // Without a licence no access right is offered, so the loaded role shows none.
                Assert.Empty(strategy.Load(buyers.RoleID).RoleAccessRights);
                Assert.Equal(new[] { 0, buyers.RoleID }, new[] { copy.RoleID, copy.CopiedGroupId });
                Assert.Empty(roles.GetEmptyRoleForEdit().RoleAccessRights);
                Assert.Contains(roles.GetAllRoles(), r => r.RoleID == buyers.RoleID && r.Name == "Role Tests Buyers" && r.OperatorCount == 0);
                Assert.Contains(roles.GetAllRolesList(), r => r.RoleID == auditors.RoleID && r.Name == "Role Tests Readers");

                RoleOwnershipModel scope = strategy.Load(auditors.RoleID).Ownership;
                Assert.Equal(new[] { "Locations:Role Tests Bristol", "Corporate Units:Role Tests Finance" }, new[] { scope.LocationPath, scope.CorporateUnitPath });
                IEnumerable<string> usedByRoles;
                // DeleteGroups reports, through its out parameter, the names of roles whose
                // ownership uses the group; the renamed role is listed.
                groups.DeleteGroups(new[] { scope.LocationGroupExID }, out usedByRoles);
                Assert.Equal(new[] { "Role Tests Readers" }, usedByRoles);

                // Deleting buyers must leave auditors in the list.
                roles.DeleteRole(buyers.RoleID);

                Assert.DoesNotContain(roles.GetAllRolesList(), r => r.RoleID == buyers.RoleID);
                Assert.Contains(roles.GetAllRolesList(), r => r.RoleID == auditors.RoleID);
            }
        }

        [Fact]
        public void AccountsOfRolesTheAdministratorRoleAndRefreshingAreAnswered()
        {
            using (WebHost.BeginRequest("admin"))
            {
                ILogic logic = WebHost.Resolve<ILogic>();
                var strategy = WebHost.Resolve<RoleEditPersistenceStrategy>();
                // Only the staffed role gets members, so the empty role serves as the negative
                // case.
                RoleEditModel staffed = NewRole(strategy, "Role Tests Staffed", null, "CMVendors", PrivilegeType.ReadOnly);
                RoleEditModel empty = NewRole(strategy, "Role Tests Empty", null, "CMVendors", PrivilegeType.ReadOnly);
                IComplianceDatabaseLayer layer = WebHost.Resolve<IComplianceDatabaseLayer>();
                XpoSession session = layer.GetXpoSession();
                // The operators are written to the store: the account save (users and accounts) reaches
                // dbo.SetOperatorTaskTypeSettingDefaults, which the database stand-in does not have yet.
                foreach (string login in new[] { "roletests1", "roletests2" })
                {
                    var account = new ComplianceOperator { OperatorLogin = login, OperatorName = login, IsEnabled = true };
                    session.Save(account);
                    // Each membership row links one operator to the staffed role, and two such
                    // rows give the operator count of 2 asserted below.
                    session.Save(new MemberEx(staffed.RoleID, 16, account.ComplianceOperatorID));
                }
                // Refreshing rebuilds the model's rights from what the licence offers, which is
                // why the right set here disappears.
                var refreshed = new RoleEditModel { RoleAccessRights = new List<AccessRight> { new AccessRight { Name = "CMVendors", PrivilegeType = PrivilegeType.Private } } };
                logic.Roles.RefreshRole(refreshed);

                Assert.True(logic.Roles.IsAccountsAssignedToRole(staffed.RoleID));
                Assert.False(logic.Roles.IsAccountsAssignedToRole(empty.RoleID));
                Assert.Contains(logic.Roles.GetAllRoles(), r => r.RoleID == staffed.RoleID && r.OperatorCount == 2);
                // GetAdministratorRoleID returns a nullable value, and .Value throws if there is
                // none. The group with that ID and Security's administrator role must both carry
                // the "AdministratorRole" resource name.
                Assert.Equal("AdministratorRole", layer.GroupEx.GetByGroupID(logic.Roles.GetAdministratorRoleID().Value).NameResourceName);
                Assert.Equal("AdministratorRole", logic.Security.GetAdministratorRole().NameResourceName);
                // Without a licence no access right is offered, so refreshing leaves none.
                Assert.Empty(refreshed.RoleAccessRights);
            }
        }

        [Fact]
        public void EveryAccessRightHasTheFeaturesOfEachPrivilege()
        {
            using (WebHost.BeginRequest("admin"))
            {
                // A right asked for with PrivilegeType.None holds the feature sets of every
                // privilege. More than two sets means the right offers at least three privileges.
                foreach (string name in s_RightNames)
                {
                    AccessRight full = AccessRightUtil.GetAccessRight(name, PrivilegeType.None);
                    Assert.True(full.FeatureSets.Count > 2, name);
                    foreach (PrivilegeType privilege in full.FeatureSets.Keys.Where(p => p != PrivilegeType.None))
                    {
                        // Asking for a single privilege must return that privilege's set, with the
                        // same feature names in the same order as the None set.
                        List<AccessFeature> features = AccessRightUtil.GetAccessRight(name, privilege).FeatureSets[privilege].ToList();

                        Assert.Equal(full.FeatureSets[PrivilegeType.None].Select(f => f.Name), features.Select(f => f.Name));
                        Assert.Equal(full.FeatureSets[privilege].Select(f => f.AccessLevel), features.Select(f => f.AccessLevel));
                        // A feature is granted only when its minimum privilege is at or below the
                        // privilege asked for; otherwise its access level stays Undefined.
                        Assert.All(features, f => Assert.Equal(f.MinimumPrivilegeType <= privilege ? AccessFeatureState.Grant : AccessFeatureState.Undefined, f.AccessLevel));
                    }
                }
                // The business reporting portal's privileges (Execute, Transfer) name no role of the portal.
                Assert.Throws<KeyNotFoundException>(() => AccessRightUtil.GetAccessRight(AccessRightUtil.BusinessReportingPortalAccessRightName, PrivilegeType.Execute));
                // The licence makes no term available, so the roles are offered no access right.
                Assert.Empty(RoleAccessRights.GetDefaultRoleAccessRights());
                // A null rights collection gives empty feature information rather than an error.
                Assert.Empty(AccessRightUtil.GetFeatureInformation((RightInfoCollection)null));
            }
        }

        [Fact]
        public void RestrictionsAreSearched()
        {
            using (WebHost.BeginRequest("admin"))
            {
                Assert.Empty(WebHost.Resolve<ILogic>().Restrictions.SearchForRestrictions("Role Tests"));
            }
        }

        [Fact]
        public void ThePrivilegeTypeAndAvailableRoleDropDownsAreFilled()
        {
            using (WebHost.BeginRequest("admin"))
            {
                var strategy = WebHost.Resolve<RoleEditPersistenceStrategy>();
                // B is saved before A, so finding A ahead of B in the lookup shows that the list
                // is ordered by name and not by creation.
                RoleEditModel second = NewRole(strategy, "Role Tests Drop-down B", null, "CMVendors", PrivilegeType.ReadOnly);
                RoleEditModel first = NewRole(strategy, "Role Tests Drop-down A", null, "CMVendors", PrivilegeType.ReadOnly);
                var privileges = WebHost.Resolve<PrivilegeTypeRangeLookupStrategy>();

                List<object> roleIDs = WebHost.Resolve<AvailableRolesRangeLookupStrategy>().Lookup().Select(r => r.Key).ToList();
                Assert.True(roleIDs.IndexOf(first.RoleID) >= 0 && roleIDs.IndexOf(first.RoleID) < roleIDs.IndexOf(second.RoleID));
                // The privilege choices depend on the right named in the view data: CMCompliance
                // has no Execute, CMInvImport has no Create either, and CMVendors offers all five.
                Assert.Equal(new object[] { PrivilegeType.View, PrivilegeType.Create, PrivilegeType.Modify, PrivilegeType.Delete },
                    privileges.Lookup(PrivilegeMetadata("CMCompliance")).Select(p => p.Key));
                Assert.Equal(new object[] { PrivilegeType.View, PrivilegeType.Modify, PrivilegeType.Delete }, privileges.Lookup(PrivilegeMetadata("CMInvImport")).Select(p => p.Key));
                Assert.Equal(new object[] { PrivilegeType.View, PrivilegeType.Execute, PrivilegeType.Create, PrivilegeType.Modify, PrivilegeType.Delete },
                    privileges.Lookup(PrivilegeMetadata("CMVendors")).Select(p => p.Key));
            }
        }

        [Fact]
        public void ARoleNameIsReportedWhereAnotherRoleHasIt()
        {
            using (WebHost.BeginRequest("admin"))
            {
                IRolesService roles = WebHost.Resolve<ILogic>().Roles;
                RoleEditModel role = NewRole(WebHost.Resolve<RoleEditPersistenceStrategy>(), "Role Tests Unique", null, "CMVendors", PrivilegeType.ReadOnly);

                // The name check ignores case, so "ROLE TESTS UNIQUE" clashes when no role ID is
                // excluded.
                Assert.True(roles.IsRoleNameExists("ROLE TESTS UNIQUE", 0));
                // Excluding the role's own ID means its unchanged name does not count as a clash.
                Assert.False(roles.IsRoleNameExists("Role Tests Unique", role.RoleID));
                Assert.False(roles.IsRoleNameExists("Role Tests Another", 0));
            }
        }

        [Fact]
        public void TheAdministratorRoleIsNotDeleted()
        {
            using (WebHost.BeginRequest("admin"))
            {
                IRolesService roles = WebHost.Resolve<ILogic>().Roles;
                int administratorID = roles.GetAdministratorRoleID().Value;

                // Assert.Throws<Exception> requires exactly the Exception type, and the role must
                // still be listed afterwards.
                Assert.Equal("This role cannot be deleted", Assert.Throws<Exception>(() => roles.DeleteRole(administratorID)).Message);
                Assert.Contains(roles.GetAllRolesList(), r => r.RoleID == administratorID);
            }
        }

        [Fact]
        public void ARightSavedWithAPrivilegeIsReadBackWithThatPrivilege()
        {
            using (WebHost.BeginRequest("admin"))
            {
                var strategy = WebHost.Resolve<RoleEditPersistenceStrategy>();
                RoleEditModel role = NewRole(strategy, "Role Tests Privileged", null, "CMVendors", PrivilegeType.ReadOnly);
                RoleEditModel other = NewRole(strategy, "Role Tests Writers", null, "CMVendors", PrivilegeType.WritePublic);
                // CoreImpl over the same database layer reads the rights as they are stored,
                // bypassing the licence filter applied when roles are loaded.
                var core = new CoreImpl(WebHost.Resolve<IComplianceDatabaseLayer>());
                Assert.Equal(GrantedFeatures("CMVendors", PrivilegeType.ReadOnly), SavedFeatures(core, role.RoleID));

                role.RoleAccessRights = new List<AccessRight> { new AccessRight { Name = "CMVendors", PrivilegeType = PrivilegeType.Private } };
                // Saving the role again with Private replaces the stored read-only rights.
                strategy.Save(role);

                // The licence offers no access right to show on the loaded role, so the rights are read as the database holds them.
                Assert.Equal(GrantedFeatures("CMVendors", PrivilegeType.Private), SavedFeatures(core, role.RoleID));
                // The other role's rights must be untouched by the save above.
                Assert.Equal(GrantedFeatures("CMVendors", PrivilegeType.WritePublic), SavedFeatures(core, other.RoleID));
                // This guards that the two privileges grant different features; otherwise the
                // comparison after the save would prove nothing.
                Assert.NotEqual(GrantedFeatures("CMVendors", PrivilegeType.ReadOnly), GrantedFeatures("CMVendors", PrivilegeType.Private));
                // The drop-down's choices grant what they name: viewing only, or the imports and reports on Modify.
                Assert.Equal(new[] { "CMContracts_list", "CMContracts_read" }, SavedFeatures(core, NewRole(strategy, "Role Tests Contract Viewers", null, "CMContracts", PrivilegeType.View).RoleID));
                Assert.Contains("CMCustomViews_modify", SavedFeatures(core, NewRole(strategy, "Role Tests Report Modifiers", null, "CMReporting", PrivilegeType.Modify).RoleID));
                Assert.Contains("CMInvImport_configure", SavedFeatures(core, NewRole(strategy, "Role Tests Import Modifiers", null, "CMInvImport", PrivilegeType.Modify).RoleID));
            }
        }

        private static RoleEditModel NewRole(RoleEditPersistenceStrategy strategy, string name, string description, string rightName, PrivilegeType privilege)
        {
            // LoadEmpty gives a new model, and Save fills in the RoleID that callers rely on.
            RoleEditModel role = strategy.LoadEmpty();
            role.RoleName = name;
            role.Description = description;
            role.RoleAccessRights = new List<AccessRight> { new AccessRight { Name = rightName, PrivilegeType = privilege } };
            strategy.Save(role);
            return role;
        }

        private static IEnumerable<string> GrantedFeatures(string rightName, PrivilegeType privilege)
        {
            // Only granted feature names are taken, sorted so that they line up with
            // SavedFeatures.
            return AccessRightUtil.GetAccessRight(rightName, privilege).FeatureSets[privilege]
                .Where(f => f.AccessLevel == AccessFeatureState.Grant).Select(f => f.Name).OrderBy(n => n);
        }

        private static IEnumerable<string> SavedFeatures(CoreImpl core, int roleID)
        {
            // Rights under the CMEnterprise resource and denied rows are left out, so only the
            // granted right names remain, sorted.
            return core.RightsGetAllByGroup(roleID).Where(r => r.ResourceName != "CMEnterprise" && !r.IsDenied).Select(r => r.RightName).OrderBy(n => n);
        }

        private static ModelMetadata PrivilegeMetadata(string rightName)
        {
            var right = new AccessRight { Name = rightName };
            // Metadata for the PrivilegeType property is built, and the lookup finds the right it
            // belongs to through the "Model_ViewData" additional value.
            ModelMetadata metadata = ModelMetadataProviders.Current.GetMetadataForProperty(() => right.PrivilegeType, typeof(AccessRight), "PrivilegeType");
            metadata.AdditionalValues["Model_ViewData"] = new ViewDataDictionary(right);
            return metadata;
        }
    }
}
