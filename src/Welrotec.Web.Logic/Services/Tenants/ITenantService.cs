/*
 * Declares tenancy lookup by hostname or tenant UID, each yielding a DomainTenancyResult. It also
 * has current-tenant queries, a tenant list for the current operator, read-only access checks and
 * tenant settings.
 */
using Welrotec.Beacon.Data;
using Welrotec.Web.Data.ViewModels.Tenants;
using Welrotec.Web.Logic.Helpers;
using GalveTix.Compliance.Database.Impl.API;
using System.Collections.Generic;
using System.Web;

namespace Welrotec.Web.Logic.Services.Tenants
{
    public interface ITenantService : ILogicService
    {
        DomainTenancyResult GetTenantByHostname(string hostname);

        DomainTenancyResult GetTenancyResultFor(string tenantUID);

        bool IsMultiTenantEnabled();

        /// <summary>
        /// The result is a nullable int, so callers must handle a null return.
        /// </summary>
        int? GetCurrentTenantOrganizationID();

        TenantInfoModel GetCurrentTenant();

        IEnumerable<TenantSelectionListModel> GetTenantsByCurrentOperator();

        bool AllowAutomaticReadOnlyOperatorAccess(string tenantUID);

        string GetReadOnlyTenantUIDByCurrentOperator();

        ComplianceTenantSettingHelper GetTenantSettings();
    }
}
