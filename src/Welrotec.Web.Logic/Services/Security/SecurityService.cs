/*
 * Manages compliance operators and tenant security settings for the web layer. Operator creation
 * calls stored procedures and then reads the new row back through the unchecked session. Role
 * assignment adds a group membership inside a transaction and then clears the cached "Login"
 * entries. Tenant settings feed the security options model and are written back from it. SAML data
 * is read from and saved to a single configuration row. Rights changes can queue a data warehouse
 * refresh through the batch process service.
 */
using System;
using System.Web;
using System.Linq;
using DevExpress.Xpo;
using DevExpress.Data.Filtering;
using DevExpress.Xpo.DB;
using GalveTix.Database;
using GalveTix.Database.Xpo;
using GalveTix.Database.API;
using GalveTix.Compliance.Configuration.Settings;
using GalveTix.Compliance.Database.API;
using System.Web.Caching;
using Welrotec.Web.Logic.Services;
using Welrotec.Web.Core.Caching;
using Welrotec.Web.Core;
using Welrotec.Web.Logic.Helpers;
using GalveTix.Compliance.Security.Sso.Helpers;
using Welrotec.Web.Core.Persistence;
using Welrotec.Broker.Connections;
using Welrotec.Common;
using System.IO;
using GalveTix.Compliance.Security.Common.Configuration;
using Welrotec.Web.Data.ViewModels.SystemOptions;
using GalveTix.Compliance.Security.Sso;

namespace Welrotec.Web.Logic.Services.Security
{
    public class SecurityService : LogicServiceBase<ISecurityService>, ISecurityService
    {
        private static readonly Welrotec.Common.Logging.ILogger log = Welrotec.Common.Logging.LogManager.GetLogger<SecurityService>();

        /// <summary>
        /// Used only to queue data warehouse batch jobs.
        /// </summary>
        private readonly Welrotec.Web.Logic.Services.BatchProcesses.IBatchProcessService m_BatchProcess;
        /// <summary>
        /// Lazy, so the unchecked session is created only when an operator lookup by login or by
        /// tenant first needs it.
        /// </summary>
        private readonly Lazy<IUncheckedComplianceDatabaseSession> m_Unchecked;
        /// <summary>
        /// Used to clear cached results, by scope and key, after settings or role memberships
        /// change.
        /// </summary>
        private readonly Cache m_Cache;

        public SecurityService(IComplianceDatabaseLayer databaseLayer, Welrotec.Web.Logic.Services.BatchProcesses.IBatchProcessService batchProcessService, Lazy<IUncheckedComplianceDatabaseSession> uncheckedLayer, Cache cache)
            : base(databaseLayer)
        {
            m_BatchProcess = batchProcessService;
            m_Unchecked = uncheckedLayer;
            m_Cache = cache;
        }

        #region Login /Logout / Idle timeout

        /// <summary>
        /// Goes through the unchecked session, so operators can be found by login during sign-in.
        /// Returns null when no operator has that login.
        /// </summary>
        [Cache(CacheScope.Server, 3600)]
        public ComplianceOperator GetOperatorByLogin(string login)
        {
            return m_Unchecked.Value.Session.GetObjectByField<ComplianceOperator>("OperatorLogin", login);
        }

        [Cache(CacheScope.Server, 3600)]
        public ComplianceOperatorTenant GetComplianceOperatorTenantByComplianceOperatorIDAndTenantID(int complianceOperatorID, short tenantID)
        {
            return m_Unchecked.Value.Layer.ComplianceOperatorTenant.GetByComplianceOperatorIDTenantId(complianceOperatorID, tenantID);
        }

        /// <summary>
        /// Both login and logout recording are best-effort. A failure is logged at Info and
        /// reported as false, so a broken audit write never blocks sign-in or sign-out.
        /// </summary>
        public bool TryRecordOperatorLogin(string username, DateTime lastLogin)
        {
            try {
                Session.ExecuteProcedure("RecordComplianceOperatorLogin", username, lastLogin);
                return true;
            }
            catch (Exception ex) {
                log.Info("Ignoring failure to record login time for user {0}: {1}", username, ex.Message);
                return false;
            }
        }

        public bool TryRecordOperatorLogout(string username)
        {
            try {
                Session.ExecuteProcedure("RecordComplianceOperatorLogout", username, DateTime.Now);
                return true;
            }
            catch (Exception ex) {
                log.Info("Ignoring failure to record logout time for user {0}: {1}", username, ex.Message);
                return false;
            }
        }

        #endregion

        #region Security Tasks

        /// <summary>
        /// The procedure creates the row and then GetOperatorByLogin reads it back to obtain its
        /// ID, so the login must be unique. The culture setting needs that ID, so it must come
        /// after the read.
        /// </summary>
        public int CreateOperator(ISsoIdentity identity, bool inBatchProcess)
        {
            var login = identity.Username;
            // Blank name parts are dropped before joining. For example, FirstName "Ann" with a
            // whitespace LastName gives "Ann" rather than "Ann ".
            var name = string.Join(" ", new[] { identity.FirstName, identity.LastName }.Where(s => !string.IsNullOrWhiteSpace(s)));
            var now = DateTime.Now;
            // Create a compliance operator
            Session.ExecuteProcedure("dbo.ComplianceOperatorAdd",
                                login, name, true, identity.Email, identity.JobTitle,
                                null, login, now, login, now, null, null, 0, !identity.ServiceMember);

            var oper = GetOperatorByLogin(login);

            log.Info("Created operator ID {0} from account member {1}", oper.ComplianceOperatorID, login);

            // Set the culture
            Session.ExecuteProcedure("dbo.OperatorTenantSettingSetCultureType_MT", oper.ComplianceOperatorID, identity.TenantUID);

            // Batch callers skip the sync here, presumably so they can trigger a single refresh
            // once all operators are created.
            if (!inBatchProcess)
            {
                // Sync the rights afterwards
                TriggerDataWarehouseRightsSync();
            }

            return oper.ComplianceOperatorID;
        }

        /// <summary>
        /// Returns true only when a change was saved. A missing operator, an operator already in
        /// the requested state, or an exception all return false, and an exception also rolls back
        /// the transaction.
        /// </summary>
        public bool EnableOperator(int operatorID, bool enabled = true)
        {
            var modified = false;

            DatabaseLayer.BeginTransaction();
            try {
                var oper = DatabaseLayer.ComplianceOperator.GetByID(operatorID);
                if (oper != null && oper.IsEnabled != enabled) {
                    log.Info("Operator {0} with ID {1} set enabled = {2}", oper.OperatorLogin, operatorID, enabled);
                    oper.IsEnabled = enabled;
                    DatabaseLayer.ComplianceOperator.Save(oper);
                    modified = true;
                }
                DatabaseLayer.CommitTransaction();
            }
            catch (Exception ex) {
                log.Error(ex, "Failed to set enabled on operator {0}", operatorID);
                DatabaseLayer.RollbackTransaction();
            }

            return modified;
        }

        // NOTE: This procedure creates a compliance operator, and shouldn't be confused with the
        // role based SecurityOperatorTenant. This is actually 'ComplianceOperatorTenant'
        public ComplianceOperatorTenant CreateOperatorTenant(int oper, short tenant)
        {
            // Returns the first row the procedure yields, or null if it yields none.
            return Session.GetObjectsFromSproc<ComplianceOperatorTenant>("dbo.ComplianceOperatorTenantPermissionSet", oper, tenant)
                .FirstOrDefault();
        }

        [Cache(CacheScope.Tenant, 3600)]
        public GroupEx GetAdministratorRole()
        {
            // Group type 5 is the only type searched here and in GetWebServiceRole.
            var query = Session.Query<GroupEx>().Where(g => g.GroupTypeID == 5);

            // Fallback order: first a group flagged IsStockLocation, then one whose resource name
            // is "AdministratorRole", then the group with ID "5.1.". The first match wins.
            var role = query.FirstOrDefault(g => g.IsStockLocation)
                    ?? query.FirstOrDefault(g => g.NameResourceName == "AdministratorRole")
                    ?? query.FirstOrDefault(g => g.GroupExID == "5.1.");

            if (role == null)
            {
                log.Warn("Failed find administrator role in tenant {0}", CurrentTenantUID);
            }

            return role;
        }

        [Cache(CacheScope.Tenant, 3600)]
        public GroupEx GetWebServiceRole()
        {
            var role = Session.Query<GroupEx>().Where(g => g.GroupTypeID == 5 && g.NameResourceName == "WebServiceRole").FirstOrDefault();

            if (role == null)
            {
                log.Warn("Failed find Web Service role in tenant {0}", CurrentTenantUID);
            }

            return role;
        }

        /// <summary>
        /// Idempotent. An existing membership is left alone and returns false, and a null role
        /// returns false without opening a transaction. Task type defaults are inserted only for a
        /// new membership, inside the same transaction.
        /// </summary>
        public bool AssignRole(int operatorID, GroupEx roleID)
        {
            var modified = false;
            if (roleID != null)
            {
                DatabaseLayer.BeginTransaction();
                try {
                    var member = DatabaseLayer.MemberEx.GetByGroupIDTargetTypeIDTargetID(roleID.GroupID, 16, (Int32)operatorID);
                    if (member == null) {
                        log.Info("Assigning operator {0} the role {1}", operatorID, roleID.GroupID);
                        member = new MemberEx(roleID.GroupID, 16, operatorID); // 16 is compliance operator target table as hard coded in AdminOperGroupFix1Member.ssql
                        DatabaseLayer.MemberEx.Save(member);
                        modified = true;

                        // This procedure inserts the tasktypesetttings after setting the role for the operator
                        Session.ExecuteProcedure("dbo.SetOperatorTaskTypeSettingDefaults", operatorID);
                    }
                    DatabaseLayer.CommitTransaction();

                    // Runs even when nothing changed, so the next read of cached rights reloads
                    // from the database.
                    InvalidateRightsCache();
                }
                catch (Exception ex) {
                    log.Error(ex, "Failed to assign operator {0} to role {1}", operatorID, roleID.GroupID);
                    DatabaseLayer.RollbackTransaction();
                }
            }
            return modified;
        }

        public bool AssignAdminRole(int oper)
        {
            var role = GetAdministratorRole();
            // A null role from the lookup falls through to AssignRole, which returns false.
            return AssignRole(oper, role);
        }

        public bool AssignWebServiceRole(int oper)
        {
            var role = GetWebServiceRole();
            return role != null && AssignRole(oper, role);
        }

        [Cache(CacheScope.Global, 3600)]
        public ITenantInfo GetTenantByUID(string tenantUID)
        {
            return ActionsFactory.TenantActions.LookupTenant(tenantUID, ConnectionType.Admin);
        }

        public bool IsMultiTenantSystem()
        {
            return ActionsFactory.TenantActions.IsMultiTenantSystem();
        }

        public bool IsMultiTenantGlobal()
        {
            return ActionsFactory.TenantActions.IsMultiTenantGlobal();
        }

        public bool IsCloudConfiguration()
        {
            return ActionsFactory.TenantActions.IsCloudConfiguration();
        }

        /// <summary>
        /// Session-scoped with the "Login" key, so each user's rights are cached separately and
        /// share the key that InvalidateRightsCache clears.
        /// </summary>
        [Cache(CacheScope.Session, 300, "Login")]
        public RightInfoCollection GetCurrentOperatorRights()
        {
            var logic = CreateLegacyLogic();
            return logic.RightsGetAllForCurrentOperator(true);
        }

        [Cache(CacheScope.Tenant, 3600, "LoginTimeout")]
        public int GetLoginTimeoutMinutes()
        {
            // A missing or empty setting yields null, which falls back to 720 minutes (12 hours).
            int? value = GetComplianceTenantSetting(ComplianceSettingType.SessionTimeoutMinutes).ConvertTo<int?>();

            return value ?? 720;
        }

        public void SaveLoginTimeoutMinutes(int timeoutMinutes)
        {
            string value = timeoutMinutes.ToString();
            SetComplianceTenantSetting(ComplianceSettingType.SessionTimeoutMinutes, value);

            // Clears the tenant entry tagged "LoginTimeout" so the cached GetLoginTimeoutMinutes
            // result is reloaded.
            m_Cache.Invalidate(CacheScope.Tenant, "LoginTimeout");
        }

        public bool IsFileAttachmentAllowed()
        {
            // Only the exact string "1" counts as enabled. "0" or any other stored value reads as
            // false.
            return GetComplianceTenantSetting(ComplianceSettingType.EnableAttachmentFile).Equals("1");
        }

        public bool IsFileLocationAttachmentAllowed()
        {
            return GetComplianceTenantSetting(ComplianceSettingType.EnableFileLocationAttachment).Equals("1");
        }

        public bool IsURLAttachmentAllowed()
        {
            return GetComplianceTenantSetting(ComplianceSettingType.EnableHyperlinkAttachment).Equals("1");
        }

        public SecurityOptionsModel GetSecurityOptions()
        {
            var securityOptionsModel = new SecurityOptionsModel();
            // The model fields map across: EnableAttachmentFile is the file-location setting and
            // EnableAttachmentUpload is the attachment-file setting. SaveAttachmentOptions writes
            // them back with the same pairing, so both methods must change together.
            securityOptionsModel.EnableAttachmentFile = IsFileLocationAttachmentAllowed();
            securityOptionsModel.EnableAttachmentUpload = IsFileAttachmentAllowed();
            securityOptionsModel.EnableAttachmentUrl = IsURLAttachmentAllowed();
            securityOptionsModel.LoginTimeoutMinutes = (LoginTimeout)GetLoginTimeoutMinutes();

            // These algorithm names are fixed values, not read from the stored configuration.
            securityOptionsModel.AuthenticationOptions.SignatureAlgorithm = "RSA-SHA256";
            securityOptionsModel.AuthenticationOptions.DigestAlgorithm = "SHA256";

            // Only the first SAML configuration row is used. Without one, the state reports
            // Disabled and the metadata fields stay at their defaults.
            var ssoConfig = DatabaseLayer.SAMLConfiguration.GetAll().FirstOrDefault();
            if (ssoConfig != null)
            {
                securityOptionsModel.AuthenticationOptions.MetadataURL = ssoConfig.MetadataURL;
                securityOptionsModel.AuthenticationOptions.MetadataFileName = ssoConfig.MetadataFileName;
                securityOptionsModel.AuthenticationOptions.MetadataContent = ssoConfig.MetadataContent;
                securityOptionsModel.AuthenticationOptions.EntityID = ssoConfig.EntityID;
                SamlConfigurationState configState;
                // If the stored state doesn't parse, configState keeps the enum's default value.
                Enum.TryParse(ssoConfig.State, out configState);
                securityOptionsModel.AuthenticationOptions.State = configState;
            }
            else
            {
                securityOptionsModel.AuthenticationOptions.State = SamlConfigurationState.Disabled;
            }

            return securityOptionsModel;
        }

        public void SaveAttachmentOptions(SecurityOptionsModel model)
        {
            SetComplianceTenantSetting(ComplianceSettingType.EnableFileLocationAttachment, model.EnableAttachmentFile ? "1" : "0");
            SetComplianceTenantSetting(ComplianceSettingType.EnableAttachmentFile, model.EnableAttachmentUpload ? "1" : "0");
            SetComplianceTenantSetting(ComplianceSettingType.EnableHyperlinkAttachment, model.EnableAttachmentUrl ? "1" : "0");
        }

        [Cache(CacheScope.Session, 60, "Login")]
        public string GetCurrentOperatorRoles()
        {
            // Builds a sorted, comma-separated list of distinct role IDs. For example, rights with
            // role IDs 7, 3 and 7 give "3,7". Rights without a role ID are skipped.
            return string.Join(",", GetCurrentOperatorRights()
                .Where(r => r.RoleIDSpecified)
                .Select(r => r.RoleID)
                .Distinct()
                .OrderBy(i => i));
        }

        public void InvalidateRightsCache()
        {
            // Invalidate the stuff that reveals user roles and rights
            m_Cache.InvalidateAllByScope(CacheScope.Tenant, "Login");
        }

        public void TriggerDataWarehouseRightsSync()
        {
            // Dispatch a batch process to re-sync the user's rights (which may have changed)
            log.Info("Triggering rights sync with data warehouse");
            m_BatchProcess.Create(Welrotec.Web.Logic.Services.BatchProcesses.BatchProcessExecutionType.DataWarehouseRightsRefresh);
        }

        public void TriggerDashboardExport()
        {
            log.Info("Triggering dashboard export to the data warehouse");
            m_BatchProcess.Create(Welrotec.Web.Logic.Services.BatchProcesses.BatchProcessExecutionType.FNMSDashboardUpdate);
        }

        /// <summary>
        /// Updates the first SAMLConfiguration row, or creates one if none exists, so at most one
        /// row is expected.
        /// </summary>
        public void SaveAuthenticationOptions(SecurityOptionsModel model)
        {
            var config = DatabaseLayer.Session.Query<SAMLConfiguration>().FirstOrDefault();
            if (config == null)
            {
                config = new SAMLConfiguration();
            }

            config.State = model.AuthenticationOptions.State.ToString();
            config.MetadataURL = model.AuthenticationOptions.MetadataURL;
            config.MetadataFileName = model.AuthenticationOptions.MetadataFileName;
            config.MetadataContent = model.AuthenticationOptions.MetadataContent;
            config.EntityID = model.AuthenticationOptions.EntityID;
            // A new row (ID 0) gets a null update time, while an existing row gets the current
            // time.
            config.UpdatedNullable = config.SAMLConfigurationID == 0 ? (DateTime?)null : DateTime.Now;

            DatabaseLayer.SAMLConfiguration.Save(config);
        }

        /// <summary>
        /// Reads the entity ID from the metadata and then deletes the file at that path, so callers
        /// must pass a temporary copy.
        /// </summary>
        public string GetIdPEntityId(string metadataLocation)
        {
            string entityId = string.Empty;
            IdPMetadataHelper idPMetadataHelper = new IdPMetadataHelper();
            entityId = idPMetadataHelper.GetIdPEntityId(metadataLocation);

            // Remove temp metadata file to avoid post executing batch process if it exists.
            if (File.Exists(metadataLocation))
            {
                try
                {
                    // A failed delete is swallowed, so the entity ID is still returned.
                    File.Delete(metadataLocation);
                }
                catch { }  // If the software can't delete this file, let the system do it later.
            }

            return entityId;
        }

        #endregion
    }
}
