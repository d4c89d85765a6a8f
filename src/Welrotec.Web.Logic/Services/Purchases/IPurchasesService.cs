/*
 * Declares the purchases contract: listing, searching, editing, saving, transferring and deleting
 * purchases, plus processing entitlement transactions. Processing goes through the from and to
 * candidate license lists, GetEntitlementDetails and ProcessEntitlementTransactions. The three out
 * values of ProcessEntitlementTransactions match the parameters of
 * UpdateLicenseForProcessedPurchases. Recalculation has three forms: an ASAP variant that returns
 * a Guid, a scheduled one that returns nothing, and one that returns a summary.
 */
using Welrotec.Web.Data.ViewModels;
using System;
using Welrotec.Web.Data.ViewModels.Purchases;
using System.Collections.Generic;
using Welrotec.Web.Core;
using Welrotec.Web.Core.Models;
using System.Linq;
using System.Linq.Expressions;
using GalveTix.Compliance.Database.API;


namespace Welrotec.Web.Logic.Services.Purchases
{
    public interface IPurchasesService : ILogicService
    {
        IEnumerable<PurchaseListModel> GetAllPurchases();
        IEnumerable<PurchaseListModel> GetAllPurchasesByStatus(int p_Status);
        IEnumerable<PurchaseListModel> GetUnidentifiedPurchases();
        /// <summary>
        /// Returns IQueryable, unlike the other listings, so callers can add filtering or paging
        /// before the query runs.
        /// </summary>
        IQueryable<EntitlementTransactionProcessedListModel> GetProcessedPurchases();
        IEnumerable<PurchaseSearchModel> SearchForPurchases(string searchText, string softwareLicenseIDList = null);
        PurchaseEditModel GetPurchaseForEdit(int key);
        PurchaseEditModel GetEmptyPurchaseForEdit();
        PurchaseEditModel GetNewPurchaseForPO(int purchaseOrderID);
        void SavePurchase(PurchaseEditModel purchase);
        void TransferPurchase(PurchaseEditModel purchase);
        /// <summary>
        /// Returns an int, while DeletePurchasesByEntitlementTransactionIDs returns nothing.
        /// </summary>
        int DeletePurchases(IEnumerable<int> ids);
        void DeletePurchasesByEntitlementTransactionIDs(IEnumerable<int> ids);
        /// <summary>
        /// Takes entitlement transaction ids and returns purchase order detail ids as an array.
        /// </summary>
        int[] GetPurchaseOrderDetailIDsFromEntitlementTransactionIDs(IEnumerable<int> entitlementTransactionIDs);
        IEnumerable<PurchaseLicenseListModel> GetRelatedLicenses(int? purchaseID, ListChanges<string, PurchaseLicenseEditModel> changes);

        void SetModelForEdit(PurchaseEditModel model);
        IEnumerable<PurchaseHistoryListModel> GetPurchaseHistory(int purchaseID);
        /// <summary>
        /// The optional purchase order detail id list comes as a single string, as the license id
        /// list does in SearchForPurchases. isUpgrade defaults to false.
        /// </summary>
        IEnumerable<LicenseSearchModel> SearchForLicenses(string searchText, string purchaseOrderDetailIDsList = null, bool isUpgrade = false);
        IEnumerable<PurchaseAssetListModel> GetRelatedAssets(int? purchaseID, ListChanges<int> changes);
        IEnumerable<AssetSearchModel> SearchForAssets(string searchText);

        IEnumerable<EntitlementTransactionUnprocessedListModel> GetAllPendingPurchases();
        IEnumerable<EntitlementTransactionUnprocessedListModel> GetAllDeferredPurchases();

        IEnumerable<CandidateLicenseListModel> GetFromLicenseList(int[] ids);

        EntitlementTransactionBuilderModel GetEntitlementDetails(int[] purchaseOrderDetailIds, int typeId, int[] licenseIds);

        IEnumerable<CandidateLicenseListModel> GetToLicenseList(int[] ids);

        IEnumerable<MaintenanceContractModel> GetPOProcessingRecommendedContractList(int[] ids);

        /// <summary>
        /// Returns a bool and reports recommendation ids, transaction ids and a software license id
        /// through out parameters. C# requires these to be assigned whenever the method returns
        /// normally.
        /// </summary>
        bool ProcessEntitlementTransactions(EntitlementTransactionBuilderModel model, out int[] entitlementRecommendationIds, out int[] entitlementTransactionIds,out int softwareLicenseID);

        void UpdateLicenseForProcessedPurchases(int licenseID, int[] entitlementRecommendationIds, int[] entitlementTransactionIds);

        Guid RecalculateASAPPurchases(IEnumerable<int> ids);

        void RecalculateScheduledPurchases(IEnumerable<int> ids);
        
        EntitlementTransactionRecalculationSummary RecalculatePurchaseRecommendations(IEnumerable<int> purchaseOrderDetailIds);

        PurchaseSKUDetailsModel GetSKUDetails(string sku);

        /// <summary>
        /// Rollback takes entitlement transaction ids, while AcceptPurchaseLicenseRecommendation
        /// takes purchase order detail ids. Both return an EntitlementTransactionResultSummary.
        /// </summary>
        EntitlementTransactionResultSummary RollbackPurchaseLicenseRecommendationByEntitlementTransactionID(int[] transactionIDs);

        EntitlementTransactionResultSummary AcceptPurchaseLicenseRecommendation(int[] poDetailIDs);

        /// <summary>
        /// This method and MovePurchasesToPending both take arrays of purchase order detail ids.
        /// </summary>
        void DeferPurchases(int[] poDetailIDs);

        void MovePurchasesToPending(int[] poDetailIDs);

        bool HasPendingRecommendationsRecalculation();

        /// <summary>
        /// SKU lookup is offered both by int id and by SKU string.
        /// </summary>
        SoftwareSku GetSoftwareSkuByID(int skuId);

        SoftwareSku GetSoftwareSku(string sku);
    }
}
