using Autofac;
using GalveTix.Compliance.Database.API;
using GalveTix.Database;
using Welrotec.Broker.Connections;
using Welrotec.Common.Logging;
using Welrotec.Web.Core;
using Welrotec.Web.Core.Caching;
using Welrotec.Web.Data.ViewModels.Tenants;
using Welrotec.Web.Logic.Extensions;
using Welrotec.Web.Logic.Helpers;
using Welrotec.Web.Logic.Services.ProductActivationService;
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using DevExpress.Xpo;
using DevExpress.Data.Filtering;

namespace Welrotec.Web.Logic.Services.Tenants
{
    /// <summary>
    /// Presents a session of the business layer for query the business level behaviors.
    /// </summary>
    public class TenantService : LogicServiceBase<ITenantService>, ITenantService
    {
        private readonly Services.ProductActivationService.IProductActivationService m_Activation;
        /// <summary>
        /// Lazy, so the parser is resolved only when a hostname lookup reaches it.
        /// </summary>
        private readonly Lazy<ISubDomainParser> m_DomainParser;

        private readonly ILogger log = LogManager.GetLogger<TenantService>();

        /// <summary>
        /// Initializes a new instance of the <see cref="TenantService"/> class.
        /// </summary>
        /// <param name="databaseLayer">A <see cref="IComplianceDatabaseLayer"/> instance.</param>
        /// <param name="activation">A <see cref="ProductActivationService.IProductActivationService"/> instance.</param>
        /// <param name="domainParser">The <see cref="ISubDomainParser"/> to use when parsing TenantUID's from http requests.</param>
        public TenantService(IComplianceDatabaseLayer databaseLayer, Services.ProductActivationService.IProductActivationService activation, Lazy<ISubDomainParser> domainParser)
            : base(databaseLayer)
        {
            m_Activation = activation;
            m_DomainParser = domainParser;
        }

        /// <summary>
        /// Gets the tenant identifier given the host name.
        /// </summary>
        /// <param name="hostname">The hostname to parse.</param>
        [Cache]
        public DomainTenancyResult GetTenantByHostname(string hostname)
        {
            // A null hostname returns NotPresent without touching the parser.
            if (hostname == null)
            {
                return DomainTenancyResult.NotPresent;
            }

            string targetDomain = m_DomainParser.Value.GetTenantDomain(hostname);
            // No tenant domain in the hostname means NotPresent. TenantNotFound is kept for a
            // parsed domain that matches no tenant.
            if (targetDomain == null)
            {
                return DomainTenancyResult.NotPresent;
            }

            var tenantUID = ActionsFactory.TenantActions.LookupTenantUIDByDomain(targetDomain, ConnectionType.ReadOnly);

            // A null or an empty UID both count as not found.
            if (string.IsNullOrEmpty(tenantUID))
            {
                return DomainTenancyResult.TenantNotFound;
            }

            return DomainTenancyResult.For(tenantUID, targetDomain);
        }

        /// <summary>
        /// Gets the tenant result for the given tenant by unique identifier.
        /// </summary>
        /// <param name="tenantUID">The TenantUID to parse.</param>
        public DomainTenancyResult GetTenancyResultFor(string tenantUID)
        {
            // A single-tenant system, or a null or empty UID, yields NotPresent without any
            // lookup.
            if (ActionsFactory.TenantActions.IsMultiTenantSystem() && !string.IsNullOrEmpty(tenantUID))
            {
                var tenant = ActionsFactory.TenantActions.LookupTenant(tenantUID, ConnectionType.ReadOnly);
                if (tenant == null)
                {
                    return DomainTenancyResult.TenantNotFound;
                }

                // Unlike GetTenantByHostname, the result carries only the UID and no domain.
                return DomainTenancyResult.For(tenant.TenantUID);
            }

            return DomainTenancyResult.NotPresent;
        }

        /// <summary>
        /// Checks wether system is multitenant enable or not
        /// </summary>
        public bool IsMultiTenantEnabled()
        {
            return DatabaseLayer.Procedures.IsMultiTenantEnabled();
        }

        /// <summary>
        /// Gets the organization id bound to the current tenant
        /// </summary>
        public int? GetCurrentTenantOrganizationID()
        {
            var tenant = GetCurrentTenant();
            // An empty UID (single-tenancy, see GetCurrentTenant) falls back to the only tenant
            // row. Zero rows or several rows throw ArgumentException.
            if (string.IsNullOrEmpty(tenant.TenantUID))
            {
                var allTenant = DatabaseLayer.Tenant.GetAll();
                if (allTenant.Count == 1)
                {
                    return allTenant.First().OrganizationIDNullable;
                }
                else
                    throw new ArgumentException("Unexpected environment. Expecting a single tenant environment in the database.");
            }

            return DatabaseLayer.Tenant.GetByUID(tenant.TenantUID).OrganizationIDNullable;
        }

        /// <summary>
        /// Gets the tenant bound to the current database
        /// Only applicable when the deployment is a multi-tenant
        /// </summary>
        public TenantInfoModel GetCurrentTenant()
        {
            // A snapshot of the ambient DatabaseTenantContext at call time.
            TenantInfoModel model = new TenantInfoModel()
            {
                IsInitialized = DatabaseTenantContext.IsInitialized,
                TenantID = DatabaseTenantContext.ContextTenantID,
                TenantUID = DatabaseTenantContext.ContextTenantUID,
                TenantName = DatabaseTenantContext.ContextTenantName
            };

            // The context is returned only when a tenant ID is set and multi-tenancy is enabled.
            // Short-circuiting skips the database procedure call when TenantID is null.
            if (model.TenantID != null && IsMultiTenantEnabled())
            {
                return model;
            }

            // Returns empty for singe-tenancy mode.
            return new TenantInfoModel();
        }

        /// <summary>
        /// Gets the list of tenants available to the current operator.
        /// </summary>
        /// <returns>A collection of <see cref="TenantSelectionListModel"/> instances.</returns>
        [Cache(CacheScope.Session)]
        public IEnumerable<TenantSelectionListModel> GetTenantsByCurrentOperator()
        {
            return Session.Query<TenantSelectionListModel>();
        }

        /// <summary>
        /// Returns whether the specified tenant allows automatic read only operator access
        /// </summary>
        /// <param name="tenantUID">The TenantUID to look up.</param>
        /// <returns>Whether a tenant allows automatic read only operator access.</returns>
        public bool AllowAutomaticReadOnlyOperatorAccess(string tenantUID)
        {
            return m_Activation.IsStreamlinedLoginEnabled(tenantUID);
        }

        /// <summary>
        /// This method is responsible for returning the tenant UID that the 
        /// currently logged in operator is bound to if they are set up as a 
        /// single auto-login read only operator. If they aren't, the method 
        /// will return null.
        /// </summary>
        /// <returns>TenantUID if they are a single read only operator, null otherwise.</returns>
        public string GetReadOnlyTenantUIDByCurrentOperator()
        {
            // Returns the first UID from the procedure's rows, or null when it returns none.
            var filteredSearch = Session.GetObjectsFromSproc<ReadonlyTenant>("TenantGetForSingleReadOnlyOperator");
            return filteredSearch.Select(t => t.TenantUID).FirstOrDefault();
        }

        /// <summary>
        /// NonPersistent keeps XPO from mapping this class to a table. It only gives shape to the
        /// stored procedure's rows.
        /// </summary>
        [NonPersistent]
        private class ReadonlyTenant
        {
            public string TenantUID { get; set; }
        }

        public ComplianceTenantSettingHelper GetTenantSettings()
        {
            // Builds a new helper on each call, over the same database layer.
            return new ComplianceTenantSettingHelper(DatabaseLayer);
        }
    }
}
