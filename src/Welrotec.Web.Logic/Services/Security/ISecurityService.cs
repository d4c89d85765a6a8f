/*
 * Declares the security contract, which covers several areas: operator lookup and creation, and
 * operator-tenant links. It also covers role lookup and assignment, tenancy and cloud
 * configuration checks, and current-operator rights and roles. The remaining members handle login
 * timeout, attachment and authentication options, login and logout recording, and triggers for
 * rights sync, dashboard export and rights cache invalidation.
 */
using Welrotec.Beacon.Data;
using Welrotec.Web.Data.ViewModels;
using Welrotec.Web.Data.ViewModels.SystemOptions;
using Welrotec.Web.Logic.Helpers;
using Welrotec.Web.Logic.Services.SystemSettings;
using GalveTix.Compliance.Database.API;
using GalveTix.Compliance.Database.Impl.API;
using GalveTix.Compliance.Security.Sso;
using GalveTix.Database;
using NodaTime;
using NodaTime.Text;
using System;
using System.Security.Cryptography;
using static Welrotec.Web.Data.ViewModels.SystemOptions.AttachmentOptionsModel;

namespace Welrotec.Web.Logic.Services.Security
{
    public interface ISecurityService : ILogicService
    {
        ComplianceOperator GetOperatorByLogin(string login);

        /// <summary>
        /// tenantID is a short here and in CreateOperatorTenant, while GetTenantByUID looks a
        /// tenant up by its string UID instead.
        /// </summary>
        ComplianceOperatorTenant GetComplianceOperatorTenantByComplianceOperatorIDAndTenantID(int ComplianceOperatorID, short tenantID);

        /// <summary>
        /// inBatchProcess defaults to false when the caller omits it.
        /// </summary>
        int CreateOperator(ISsoIdentity identity, bool inBatchProcess = false);

        ComplianceOperatorTenant CreateOperatorTenant(int oper, short tenant);

        GroupEx GetAdministratorRole();

        GroupEx GetWebServiceRole();

        bool EnableOperator(int operatorID, bool enabled = true);

        /// <summary>
        /// Takes the GroupEx itself rather than a numeric ID, so the result of GetAdministratorRole
        /// or GetWebServiceRole can be passed straight in.
        /// </summary>
        bool AssignRole(int operatorID, GroupEx roleID);

        bool AssignAdminRole(int operatorID);

        bool AssignWebServiceRole(int operatorID);

        ITenantInfo GetTenantByUID(string tenantUid);

        bool IsMultiTenantSystem();

        bool IsMultiTenantGlobal();

        bool IsCloudConfiguration();

        RightInfoCollection GetCurrentOperatorRights();

        string GetCurrentOperatorRoles();

        int GetLoginTimeoutMinutes();

        void SaveLoginTimeoutMinutes(int timeoutMinutes);

        bool IsFileAttachmentAllowed();

        bool IsFileLocationAttachmentAllowed();

        bool IsURLAttachmentAllowed();

        SecurityOptionsModel GetSecurityOptions();

        void SaveAttachmentOptions(SecurityOptionsModel model);

        /// <summary>
        /// Returns bool rather than void, so the caller learns whether the login was recorded for
        /// that username.
        /// </summary>
        bool TryRecordOperatorLogin(string username, DateTime lastLogin);

        bool TryRecordOperatorLogout(string username);

        void TriggerDataWarehouseRightsSync();

        void TriggerDashboardExport();

        void InvalidateRightsCache();

        void SaveAuthenticationOptions(SecurityOptionsModel model);

        string GetIdPEntityId(string metadataLocation);
    }
}
