using System;
using System.Collections.Generic;
using Welrotec.Web.Data.ViewModels;
using GalveTix.Compliance.Database.API;

namespace Welrotec.Web.Logic.Services.SystemOptions
{
    /// <summary>
    /// The tenant's system options, kept as tenant settings. Only the inventory options are read and
    /// saved here (the computers service reads them); nothing calls the other members, and each throws
    /// <see cref="NotSupportedException"/>.
    /// </summary>
    public class SystemOptionsService : LogicServiceBase<ISystemOptionsService>, ISystemOptionsService
    {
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

        public bool IsServiceNowIntegrationLicensed()
        {
            throw new NotSupportedException("SystemOptionsService.IsServiceNowIntegrationLicensed");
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

        public bool IsOrgIdAvailable()
        {
            throw new NotSupportedException("SystemOptionsService.IsOrgIdAvailable");
        }

        public void SaveOptimaExportOptions(OptimaExportOptionsModel optimaExportOptions)
        {
            throw new NotSupportedException("SystemOptionsService.SaveOptimaExportOptions");
        }

        public OptimaExportOptionsModel GetOptimaExportOptions()
        {
            throw new NotSupportedException("SystemOptionsService.GetOptimaExportOptions");
        }

        public void SaveSaaSManagerOptions(SaasManagerOptionsModel saasManagerOptions)
        {
            throw new NotSupportedException("SystemOptionsService.SaveSaaSManagerOptions");
        }

        public SaasManagerOptionsModel GetSaaSManagerOptions()
        {
            throw new NotSupportedException("SystemOptionsService.GetSaaSManagerOptions");
        }

        public bool IsSaasManagerIntegrationLicensed()
        {
            throw new NotSupportedException("SystemOptionsService.IsSaasManagerIntegrationLicensed");
        }

        public bool IsFnmpAPIIntegrationLicensed()
        {
            throw new NotSupportedException("SystemOptionsService.IsFnmpAPIIntegrationLicensed");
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

        public CloudServiceProvidersOptionsModel GetCloudServiceProviders()
        {
            throw new NotSupportedException("SystemOptionsService.GetCloudServiceProviders");
        }

        public bool EnsureUniqueCloudServiceProviders(IEnumerable<CloudServiceProviderOption> providers)
        {
            throw new NotSupportedException("SystemOptionsService.EnsureUniqueCloudServiceProviders");
        }

        public void SaveCloudServiceProviders(CloudServiceProvidersOptionsModel model)
        {
            throw new NotSupportedException("SystemOptionsService.SaveCloudServiceProviders");
        }

        public Tuple<int, int, int, string> GetRelatedInventoryAndLicenseCountsByCloudServiceProviderID(int cloudServiceProviderID)
        {
            throw new NotSupportedException("SystemOptionsService.GetRelatedInventoryAndLicenseCountsByCloudServiceProviderID");
        }
    }
}
