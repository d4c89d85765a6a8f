/*
 * Declares the system options contract as Get and Save pairs for contracts, inventory, licensing,
 * assets, purchases, export and integration settings, and cloud service providers. It also has
 * licence and enablement checks, export requests, blacklisted-account tree maintenance and a web
 * API config returned as bytes. Each Save method takes the same model type that its Get
 * counterpart returns.
 */
using Welrotec.Web.Data.ViewModels;
using System.Collections.Generic;
using System.Web;

namespace Welrotec.Web.Logic.Services.SystemOptions
{
    public interface ISystemOptionsService : ILogicService
    {
        void SaveContractsOptions(ContractOptionsModel model);

        ContractOptionsModel GetContractsOptions();

        void SaveInventoryOptions(InventoryOptionsModel model);

        InventoryOptionsModel GetInventoryOptions();

        void SaveLicensingOptions(LicensingOptionsModel model);

        LicensingOptionsModel GetLicensingOptions();

        AssetsOptionsModel GetAssetsOptions();

        IEnumerable<DeviceComplianceListModel> GetAssetComplianceColumn();

        void SaveAssetsOptions(AssetsOptionsModel assetsOptions);

        PurchaseOptionsEditModel GetPurchasesOptions();

        void SavePurchasesOptions(PurchaseOptionsEditModel model);

        bool IsServiceNowExportEnabled();

        bool IsServiceNowIntegrationLicensed();

        string GetSaaSManagerOverviewURL();

        void SaveServiceNowOptions(ServiceNowOptionsModel serviceNowOptions);

        ServiceNowOptionsModel GetServiceNowOptions();

        /// <summary>
        /// Both export requests return a Guid, but GetExportStatus looks status up by an int batch
        /// process type ID, not by that Guid.
        /// </summary>
        System.Guid RequestServiceNowExport(bool performFullExport);

        ExportStatusModel GetExportStatus(int batchProcessTypeId);

        System.Guid RequestCSAExport();

        bool IsOptimaExportEnabled();

        bool IsOrgIdAvailable();

        void SaveOptimaExportOptions(OptimaExportOptionsModel optimaExportOptions);

        OptimaExportOptionsModel GetOptimaExportOptions();

        void SaveSaaSManagerOptions(SaasManagerOptionsModel saasManagerOptions);

        SaasManagerOptionsModel GetSaaSManagerOptions();

        bool IsSaasManagerIntegrationLicensed();
        bool IsFnmpAPIIntegrationLicensed();  

        string GetServiceNowFrameURL();

        /// <summary>
        /// The blacklisted-account tree is listed using the string addingToId, but DeleteUser
        /// removes an entry by an int treeKey.
        /// </summary>
        IEnumerable<BlacklistedUsersTreeModel> GetBlacklistedAccounts(string addingToId);

        void DeleteUser(int treeKey);

        void SaveUser(BlacklistedUsersTreeModel model);

        bool UserNameExists(string name, int userId);

        byte[] GetWebApiConfig(string pathToWebApi, string webApiUrl);

        CloudServiceProvidersOptionsModel GetCloudServiceProviders();

        /// <summary>
        /// Returns a bool over the whole provider sequence, so callers can check it before passing
        /// the providers to SaveCloudServiceProviders.
        /// </summary>
        bool EnsureUniqueCloudServiceProviders(IEnumerable<CloudServiceProviderOption> providers);

        void SaveCloudServiceProviders(CloudServiceProvidersOptionsModel model);

        /// <summary>
        /// The tuple holds three ints and then a string, which callers read positionally as Item1
        /// to Item4, so they must keep that order in step with the implementation.
        /// </summary>
        System.Tuple<int, int, int, string> GetRelatedInventoryAndLicenseCountsByCloudServiceProviderID(int cloudServiceProviderID);
    }
}
