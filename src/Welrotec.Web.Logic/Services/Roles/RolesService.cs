/*
 * Serves role administration for the web layer: listing, loading, copying, saving and deleting
 * roles, checking names and operator assignments, and reading Cognos license limits and usage.
 * Loading, refreshing and saving of edit models go through the injected
 * RoleEditPersistenceStrategy, while lookups use the base class Session and DatabaseLayer. After a
 * save or delete, the injected security service is called for a rights sync. GetAllRoles redirects
 * RolesModel queries to a table-valued function before querying, so that override has to come
 * first.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using GalveTix.Compliance;
using GalveTix.Compliance.Database.API;
using Welrotec.Web.Core;
using Welrotec.Web.Data.ViewModels;
using Welrotec.Web.Data.ViewModels.CognosLicense;

using Welrotec.Web.Logic.Persistence;
using Welrotec.Web.Logic.Services.Security;
using GalveTix.Compliance.Logic.Core.Impl;
using GalveTix.Compliance.Logic.Core.API;
using GalveTix.Compliance.Database.API.Cognos;

namespace Welrotec.Web.Logic.Services.Roles {
    public class RolesService : LogicServiceBase<IRolesService>, IRolesService {
        /// <summary>
        /// Owns loading, refreshing and saving of RoleEditModel; this service adds copy handling
        /// and the security calls after a save.
        /// </summary>
        private readonly RoleEditPersistenceStrategy roleEditPersistenceStrategy;
        public RolesService(IComplianceDatabaseLayer databaseLayer, ISecurityService securityService, RoleEditPersistenceStrategy roleEditPersistenceStrategy) : base(databaseLayer) {
            this.securityService = securityService;
            this.roleEditPersistenceStrategy = roleEditPersistenceStrategy;
        }

        private readonly ISecurityService securityService;

        public IEnumerable<RolesModel> GetAllRoles() {
            // SaaS users pass 0 to the function and all others pass 1.
            var includeInactiveAccounts = ComplianceIdentity.IsSaasUser ? 0 : 1;
            // Points RolesModel queries at dbo.RolesWithOperatorCount with the flag as its
            // argument; it must run before the Query call below to take effect.
            Session.OverrideTableName<RolesModel>("dbo.RolesWithOperatorCount({0})", includeInactiveAccounts);
            return Session.Query<RolesModel>();
        }

        public IEnumerable<RolesListModel> GetAllRolesList() {
            return Session.Query<RolesListModel>().ToList<RolesListModel>();
        }

        public RoleEditModel GetModelForEdit(int? roleId, bool isCopy) {
            // A null roleId loads role 0.
            var roleEditModel = roleEditPersistenceStrategy.Load(roleId.GetValueOrDefault());
            // A copy keeps the loaded settings but clears the role's identity: copying role 12
            // gives RoleID 0, IsBuiltIn false, an empty name and CopiedGroupId 12.
            if (isCopy) {
                roleEditModel.RoleID = 0;
                roleEditModel.IsBuiltIn = false;
                roleEditModel.RoleName = string.Empty;
                roleEditModel.CopiedGroupId = roleId.GetValueOrDefault();
            }
            return roleEditModel;
        }

        public void SaveRole(RoleEditModel model) {
            // The follow-up calls run only after Save returns; if Save throws, no export, sync or
            // cache invalidation takes place.
            roleEditPersistenceStrategy.Save(model);
            securityService.TriggerDashboardExport();
            securityService.TriggerDataWarehouseRightsSync();
            securityService.InvalidateRightsCache();
        }

        public void DeleteRole(int? roleId) {
            Ensure.ArgumentNotNull("roleId", roleId);
            Ensure.ArgumentPositive("roleId", roleId);

            var logic = CreateLegacyLogic();
            // Deletion goes ahead only when this lookup returns no enterprise-scope roles for the
            // group; otherwise the method returns without deleting or throwing.
            var roleEnterprise = logic.GroupGetAllRolesInEnterpriseScopeFilterByGroupID(roleId.GetValueOrDefault());            
            if(roleEnterprise.Count <= 0) {
                var role = DatabaseLayer.GroupEx.GetByGroupID(roleId.GetValueOrDefault());
                // Stock-location roles are refused with an exception, while a role that is not
                // found still falls through to GroupDelete.
                if (role != null && role.IsStockLocation) {
                    throw new System.Exception("This role cannot be deleted");
                }
                logic.GroupDelete(roleId.GetValueOrDefault());
                securityService.TriggerDataWarehouseRightsSync();
            }
        }

        public RoleEditModel GetEmptyRoleForEdit() {
            var roleEditModel = roleEditPersistenceStrategy.LoadEmpty(null);
            return roleEditModel;
        }

        public bool IsRoleNameExists(string roleName, int roleID) {
            // Names are compared case-insensitively, and the role with roleID is skipped so that
            // saving a role under its own name is not a clash; passing 0 checks against every role
            // whose ID is not 0.
            return (from role in Session.Query<RolesListModel>()
                    where (role.Name.ToLower() == roleName.ToLower()) && (role.RoleID != roleID)
                    select role).Any();
        }

        public bool IsAccountsAssignedToRole(int roleId) {
            // Counts the group's operators through the stored procedure with the fixed arguments
            // shown; any positive count means the role is assigned.
            var count = DatabaseLayer.Procedures.GroupMemberExtendedGetAllOperatorsByGroupIDCount(roleId, string.Empty, true, false);
            return count > 0;
        }

        public void RefreshRole(RoleEditModel model) {
            roleEditPersistenceStrategy.RefreshModel(model);
        }

        public CognosLicense GetCognosLicense() {
            IBusinessReportingAuthorization businessReportingAuthorization = new BusinessReportingAuthenticationCoreLogic(DatabaseLayer);
            IDictionary<CognosRoleType, ICognosRole> limits = businessReportingAuthorization.GetCognosLicenseLimits();
            IDictionary<CognosRoleType, int> usage = businessReportingAuthorization.GetCognosLicenseUsage();

            // An unlimited role type yields a null limit; each lookup throws if a role type is
            // missing from either dictionary.
            Func<CognosRoleType, int?> GetLimitFor = role => limits[role].IsUnlimited ? null : (int?)limits[role].Limit;
            Func<CognosRoleType, int> GetUsageFor = role => usage[role];

            var cognosLicense = new CognosLicense {
                AdminLimit = GetLimitFor(CognosRoleType.Admin),
                AnalyticsExplorerLimit = GetLimitFor(CognosRoleType.AnalyticsExplorer),
                AnalyticsUserLimit = GetLimitFor(CognosRoleType.AnalyticsUser),
                AdminUsage = GetUsageFor(CognosRoleType.Admin),
                AnalyticsExplorerUsage = GetUsageFor(CognosRoleType.AnalyticsExplorer),
                AnalyticsUserUsage = GetUsageFor(CognosRoleType.AnalyticsUser),
            };
            return cognosLicense;
        }

        public int? GetAdministratorRoleID()
        {
            // Takes the ID of the first group whose resource name matches the administrator role
            // resource; FirstOrDefault gives the default when no group matches.
            var groupId = DatabaseLayer.Session.Query<GroupEx>()
                .Where(g => g.NameResourceName == StockLocationResource.AdministratorRole)
                .Select(g => g.GroupID).FirstOrDefault();

            return groupId;
        }
    }
}
