using System;
using System.Collections.Generic;
using System.Linq;
using Welrotec.LicenseManagement;
using Welrotec.Broker.Connections;
using GalveTix.Database;
using Welrotec.Web.Data.ViewModels;
using GalveTix.Compliance.Database.API;

namespace Welrotec.Web.Logic.Services.SystemOptions
{
    /// <summary>
    /// The tenant's system options, kept as tenant settings and tables: the inventory options (which the
    /// computers service reads), the cloud service providers, the address of the SaaS Manager's pages, and
    /// the integrations that the product's licence grants. The other options' models hold nothing that the program reads or writes, and each
    /// of their members throws <see cref="NotSupportedException"/>.
    /// </summary>
    public class SystemOptionsService : LogicServiceBase<ISystemOptionsService>, ISystemOptionsService
    {
        /// <summary>
        /// The tenant setting that holds the address of the SaaS Manager's pages (which the licence edit page reads).
        /// </summary>
        private const int c_SaasManagerUrlSettingNameID = 226;

        /// <summary>
        /// Initializes a new instance of the <see cref="SystemOptionsService"/> class.
        /// </summary>
        /// <param name="databaseLayer">The database layer for the active tenant</param>
        public SystemOptionsService(IComplianceDatabaseLayer databaseLayer)
            : base(databaseLayer)
        {
        }

        /// <summary>
        /// Saves the inventory options as the tenant's settings.
        /// </summary>
        /// <param name="model">The inventory options.</param>
        public void SaveInventoryOptions(InventoryOptionsModel model)
        {
            SetComplianceTenantSetting(TenantSetting.VM_LinkAssetsToVMHost, model.LinkVMAssetsToVMHost ? "1" : "0");
            SetComplianceTenantSetting((int)ItemID.VM_SyncLocationWithVMHost, model.UpdateVMLocationToHost ? "1" : "0");
        }

        /// <summary>
        /// Gets the inventory options from the tenant's settings; a setting that is not there is off.
        /// </summary>
        /// <returns>The inventory options.</returns>
        public InventoryOptionsModel GetInventoryOptions()
        {
            return new InventoryOptionsModel
            {
                LinkVMAssetsToVMHost = GetComplianceTenantSetting(TenantSetting.VM_LinkAssetsToVMHost) == "1",
                UpdateVMLocationToHost = GetComplianceTenantSetting((int)ItemID.VM_SyncLocationWithVMHost) == "1"
            };
        }

        public void SaveContractsOptions(ContractOptionsModel model)
        {
            throw new NotSupportedException("SystemOptionsService.SaveContractsOptions");
        }

        public ContractOptionsModel GetContractsOptions()
        {
            throw new NotSupportedException("SystemOptionsService.GetContractsOptions");
        }

        public void SaveLicensingOptions(LicensingOptionsModel model)
        {
            throw new NotSupportedException("SystemOptionsService.SaveLicensingOptions");
        }

        public LicensingOptionsModel GetLicensingOptions()
        {
            throw new NotSupportedException("SystemOptionsService.GetLicensingOptions");
        }

        public AssetsOptionsModel GetAssetsOptions()
        {
            throw new NotSupportedException("SystemOptionsService.GetAssetsOptions");
        }

        public IEnumerable<DeviceComplianceListModel> GetAssetComplianceColumn()
        {
            throw new NotSupportedException("SystemOptionsService.GetAssetComplianceColumn");
        }

        public void SaveAssetsOptions(AssetsOptionsModel assetsOptions)
        {
            throw new NotSupportedException("SystemOptionsService.SaveAssetsOptions");
        }

        public PurchaseOptionsEditModel GetPurchasesOptions()
        {
            throw new NotSupportedException("SystemOptionsService.GetPurchasesOptions");
        }

        public void SavePurchasesOptions(PurchaseOptionsEditModel model)
        {
            throw new NotSupportedException("SystemOptionsService.SavePurchasesOptions");
        }

        public bool IsServiceNowExportEnabled()
        {
            throw new NotSupportedException("SystemOptionsService.IsServiceNowExportEnabled");
        }

        /// <summary>
        /// Whether the product's licence has the ServiceNow integration term available.
        /// </summary>
        public bool IsServiceNowIntegrationLicensed()
        {
            return License.CurrentLicense.ServiceNowIntegration.Available;
        }

        public string GetSaaSManagerOverviewURL()
        {
            throw new NotSupportedException("SystemOptionsService.GetSaaSManagerOverviewURL");
        }

        public void SaveServiceNowOptions(ServiceNowOptionsModel serviceNowOptions)
        {
            throw new NotSupportedException("SystemOptionsService.SaveServiceNowOptions");
        }

        public ServiceNowOptionsModel GetServiceNowOptions()
        {
            throw new NotSupportedException("SystemOptionsService.GetServiceNowOptions");
        }

        public Guid RequestServiceNowExport(bool performFullExport)
        {
            throw new NotSupportedException("SystemOptionsService.RequestServiceNowExport");
        }

        public ExportStatusModel GetExportStatus(int batchProcessTypeId)
        {
            throw new NotSupportedException("SystemOptionsService.GetExportStatus");
        }

        public Guid RequestCSAExport()
        {
            throw new NotSupportedException("SystemOptionsService.RequestCSAExport");
        }

        public bool IsOptimaExportEnabled()
        {
            throw new NotSupportedException("SystemOptionsService.IsOptimaExportEnabled");
        }

        /// <summary>
        /// Whether the tenant has an organization ID: the connection's in a cloud or multi-tenant configuration,
        /// else the tenant row's, as the licence edit page takes it.
        /// </summary>
        public bool IsOrgIdAvailable()
        {
            if (ActionsFactory.TenantActions.IsCloudConfiguration() || ActionsFactory.TenantActions.IsOnPremisesMultiTenantConfiguration())
            {
                return DatabaseTenantContext.ContextOrganizationID.HasValue;
            }
            Tenant tenant = DatabaseLayer.Tenant.GetAll().FirstOrDefault();
            return tenant != null && tenant.OrganizationID > 0;
        }

        public void SaveOptimaExportOptions(OptimaExportOptionsModel optimaExportOptions)
        {
            throw new NotSupportedException("SystemOptionsService.SaveOptimaExportOptions");
        }

        public OptimaExportOptionsModel GetOptimaExportOptions()
        {
            throw new NotSupportedException("SystemOptionsService.GetOptimaExportOptions");
        }

        /// <summary>
        /// Saves the address of the SaaS Manager's pages as the tenant's setting.
        /// </summary>
        public void SaveSaaSManagerOptions(SaasManagerOptionsModel saasManagerOptions)
        {
            SetComplianceTenantSetting(c_SaasManagerUrlSettingNameID, saasManagerOptions.SaasManagerUrl ?? string.Empty);
        }

        /// <summary>
        /// The address of the SaaS Manager's pages, from the tenant's setting; empty where none is set.
        /// </summary>
        public SaasManagerOptionsModel GetSaaSManagerOptions()
        {
            return new SaasManagerOptionsModel { SaasManagerUrl = GetComplianceTenantSetting(c_SaasManagerUrlSettingNameID) ?? string.Empty };
        }

        /// <summary>
        /// Whether the product's licence has the SaaS Manager integration term available.
        /// </summary>
        public bool IsSaasManagerIntegrationLicensed()
        {
            return License.CurrentLicense.SaasManagerIntegration.Available;
        }

        /// <summary>
        /// Whether the product's licence grants the compliance API integration.
        /// </summary>
        public bool IsFnmpAPIIntegrationLicensed()
        {
            return License.CurrentLicense.ComplianceAPIIntegration.Value;
        }

        public string GetServiceNowFrameURL()
        {
            throw new NotSupportedException("SystemOptionsService.GetServiceNowFrameURL");
        }

        public IEnumerable<BlacklistedUsersTreeModel> GetBlacklistedAccounts(string addingToId)
        {
            throw new NotSupportedException("SystemOptionsService.GetBlacklistedAccounts");
        }

        public void DeleteUser(int treeKey)
        {
            throw new NotSupportedException("SystemOptionsService.DeleteUser");
        }

        public void SaveUser(BlacklistedUsersTreeModel model)
        {
            throw new NotSupportedException("SystemOptionsService.SaveUser");
        }

        public bool UserNameExists(string name, int userId)
        {
            throw new NotSupportedException("SystemOptionsService.UserNameExists");
        }

        public byte[] GetWebApiConfig(string pathToWebApi, string webApiUrl)
        {
            throw new NotSupportedException("SystemOptionsService.GetWebApiConfig");
        }

        /// <summary>
        /// The cloud service providers, by name.
        /// </summary>
        public CloudServiceProvidersOptionsModel GetCloudServiceProviders()
        {
            return new CloudServiceProvidersOptionsModel
            {
                Providers = DatabaseLayer.CloudServiceProvider.GetAllOrderedByName()
                    .Select(p => new CloudServiceProviderOption { CloudServiceProviderID = p.CloudServiceProviderID, Name = p.Name })
                    .ToList()
            };
        }

        /// <summary>
        /// Whether no two of the providers have the same name (compared without case or surrounding blanks).
        /// </summary>
        public bool EnsureUniqueCloudServiceProviders(IEnumerable<CloudServiceProviderOption> providers)
        {
            var names = providers.Select(p => (p.Name ?? string.Empty).Trim()).ToList();
            return names.Distinct(StringComparer.OrdinalIgnoreCase).Count() == names.Count;
        }

        /// <summary>
        /// Saves the providers: those without an ID are added, the others renamed, and the stored providers
        /// that the model no longer lists are removed.
        /// </summary>
        public void SaveCloudServiceProviders(CloudServiceProvidersOptionsModel model)
        {
            var kept = new HashSet<int>(model.Providers.Where(p => p.CloudServiceProviderID > 0).Select(p => p.CloudServiceProviderID));
            foreach (CloudServiceProvider removed in DatabaseLayer.CloudServiceProvider.GetAll().Where(p => !kept.Contains(p.CloudServiceProviderID)).ToList())
            {
                DatabaseLayer.CloudServiceProvider.RemoveByID(removed.CloudServiceProviderID);
            }
            foreach (CloudServiceProviderOption option in model.Providers)
            {
                CloudServiceProvider provider = option.CloudServiceProviderID > 0
                    ? DatabaseLayer.CloudServiceProvider.GetByID(option.CloudServiceProviderID)
                    : new CloudServiceProvider();
                provider.Name = option.Name.Trim();
                option.CloudServiceProviderID = DatabaseLayer.CloudServiceProvider.Save(provider);
            }
        }

        /// <summary>
        /// What refers to the provider: its computers, its cloud service instances and the licences that
        /// cover it, with its name.
        /// </summary>
        public Tuple<int, int, int, string> GetRelatedInventoryAndLicenseCountsByCloudServiceProviderID(int cloudServiceProviderID)
        {
            CloudServiceProvider provider = DatabaseLayer.CloudServiceProvider.GetByID(cloudServiceProviderID);
            return Tuple.Create(
                Session.Query<ComplianceComputer>().Count(c => c.CloudServiceProviderIDNullable == cloudServiceProviderID),
                Session.Query<CloudServiceInstance>().Count(i => i.CloudServiceProviderID == cloudServiceProviderID),
                Session.Query<SoftwareLicenseCloudServiceProvider>().Count(l => l.CloudServiceProviderID == cloudServiceProviderID),
                provider == null ? null : provider.Name);
        }
    }
}
