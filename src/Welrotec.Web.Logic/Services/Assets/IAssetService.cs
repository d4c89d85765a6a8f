/*
 * Declares the asset service: asset lists split by managed state, edit-model loading and saving,
 * related contracts, purchases and licenses, and linking assets to inventory computers. Several
 * operations come in single and batch forms that differ in return type: the single LinkInventory
 * and UnlinkInventory return bool, while the batch forms taking a match collection or an id array
 * return int.
 */
using Welrotec.Web.Core.Models;
using Welrotec.Web.Data.ViewModels;
using GalveTix.Compliance.Logic.Core.API;
using System.Collections.Generic;

namespace Welrotec.Web.Logic.Services.Assets
{
    public interface IAssetService : ILogicService
    {
        IEnumerable<AssetsListModel> GetAllAssets();

        IEnumerable<AssetsListModel> GetAllUnManagedAssets();

        IEnumerable<AssetsListManagedModel> GetAllManagedAssets();

        IEnumerable<AssetAwaitingInventory> GetAwaitingInventoryAssets();

        IEnumerable<AssetsListModel> GetChangedDevice();

        IList<KeyValuePair<int, bool>> GetAssetTypesManagedType();

        /// <summary>
        /// isManaged is an optional nullable bool defaulting to null, which gives callers a third
        /// choice beside true and false.
        /// </summary>
        IList<KeyValuePair<object, string>> GetAssetTypes(bool? isManaged = null);

        IList<KeyValuePair<object, string>> GetManagedAssetTypesWithBitwiseValue();

        IEnumerable<SubAssetsListModel> GetSubAssets(int? assetId, ListChanges<int> changes);

        IEnumerable<AssetSearchModel> SearchAssets(string searchText);

        IEnumerable<AssetsListModel> SearchSubAssets(string searchText, string searchParam);

        CreateAsset GetEmptyAssetForCreate();
        
        IEnumerable<AssetHistoryListModel> GetAssetHistory(int? AssetId);

        AssetsEditModel GetAssetForEdit(int assetId);

        AssetsEditModel GetAssetsForEdit(int[] assetIds);

        AssetsEditModel GetEmptyAssetForEdit(int assetTypeId);

        void SaveAsset(AssetsEditModel asset);

        /// <summary>
        /// Unlike the other related-item queries here, changes are keyed by string and carry
        /// ContractPaymentTreeListModel values.
        /// </summary>
        IEnumerable<ContractPaymentTreeListModel> GetContractsAndRelatedPaymentSchedules(int? assetId, ListChanges<string, ContractPaymentTreeListModel> changes);

        IEnumerable<ContractPurchaseListModel> GetPurchases(int? assetId, ListChanges<int> changes);

        IEnumerable<AssetsLicensesListModel> GetLicences(int? licencesId, ListChanges<int> changes);

        /// <summary>
        /// Takes an array of ids despite the singular parameter name, and returns an int rather
        /// than void.
        /// </summary>
        int DeleteAsset(int[] assetId);

        void SetModelForEdit(AssetsEditModel model);

        IEnumerable<AssetSerialNumListModel> GetAssetForSerialNumber();

        IEnumerable<PurchaseSearchModel> SearchPurchases(string searchText);

        bool LinkInventory(int complianceComputerID, int assetID);

        int LinkInventory(ComputerAssetMatchCollection matchCollection);

        bool UnlinkInventory(int computerID);

        int UnlinkInventory(int[] computerIDs);

        /// <summary>
        /// assetTypeID is nullable; one List of int comes back for the whole array of computer ids.
        /// </summary>
        List<int> CreateAssetFromComputer(int[] computerIDs, int? assetTypeID);

        IEnumerable<AssetSerialNumListModel> GetDuplicateAssets(int[] assetId);
        
        IEnumerable<ComputerSearchModel> SearchForComputers(string searchText);

        IEnumerable<AssetChangesListModel> ProcessChanges(int? AssetID);

        void AcceptChanges(int assetId, int[] assetChangeIds);

        void AcceptAllChanges(int[] computerIds);
    }
}
