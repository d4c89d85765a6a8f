/*
 * Provides the asset screens' queries and edit operations over the compliance database. List,
 * search and grid methods return queries on the shared Session, and several first point a grid
 * model at a table-valued function, so that setup must come before the Query call on the same
 * session. Loading, saving, deleting, linking and creating assets are handed to the injected
 * AssetEditPersistenceStrategy. Delete, unlink, link and change-approval calls first pass their
 * IDs through a per-user permission filter, so only keys the current user may change reach
 * persistence or the stored procedures.
 */
#pragma warning disable 0659

using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.ComponentModel.DataAnnotations;
using Welrotec.Web.Core;
using Welrotec.Web.Core.Caching;
using Welrotec.Web.Core.Models;
using Welrotec.Web.Core.Persistence;
using Welrotec.Web.Data.ViewModels;
using Welrotec.Web.Logic.Persistence;
using Welrotec.Web.Logic.Services.SystemSettings;
using Newtonsoft.Json;
using GalveTix.Database.API;
using GalveTix.Database.Xpo;
using GalveTix.Compliance.Database.API;
using GalveTix.Compliance.Logic.Core.API;



namespace Welrotec.Web.Logic.Services.Assets
{
  public class AssetService : LogicServiceBase<IAssetService>, IAssetService
  {
    /// <summary>
    /// Persistence strategy that carries out most edit-side work; the service mostly filters IDs
    /// and forwards calls to it.
    /// </summary>
    private AssetEditPersistenceStrategy m_persistence;
    private ISystemSettingsService m_systemSettings;


    public AssetService(IComplianceDatabaseLayer databaseLayer, AssetEditPersistenceStrategy persistence, ISystemSettingsService systemSettings)
      : base(databaseLayer)
    {
      // Null persistence or settings fail at construction; databaseLayer is only passed on to the
      // base class.
      Ensure.ArgumentNotNull("persistence", persistence);
      Ensure.ArgumentNotNull("system settings", systemSettings);

      m_persistence = persistence;
      m_systemSettings = systemSettings;
    }

    public IEnumerable<AssetsListModel> GetAllAssets()
    {
      // Returned as an IQueryable so callers can add filtering, sorting or paging before it runs;
      // the lambda supplies custom-property info for the object kind passed as 9.
      IQueryable<AssetsListModel> result = Session.QueryCustom<AssetsListModel>(() => CustomPropertyHelper.GetAllCustomPropertiesInfoForObject(9));
      return result;
    }
    public IEnumerable<AssetsListModel> GetAllUnManagedAssets()
    {
      
      // Unmanaged and managed lists split the same custom query on ManagedType but use different
      // row models.
      var result = Session.QueryCustom<AssetsListModel>(() => CustomPropertyHelper.GetAllCustomPropertiesInfoForObject(9)).Where(asset => !asset.ManagedType);
      return result;
    }

    public IEnumerable<AssetsListManagedModel> GetAllManagedAssets()
    {
      var result = Session.QueryCustom<AssetsListManagedModel>(() => CustomPropertyHelper.GetAllCustomPropertiesInfoForObject(9)).Where(asset => asset.ManagedType);
      return result;
    }

    public IEnumerable<AssetAwaitingInventory> GetAwaitingInventoryAssets()
    {
      var result = Session.QueryCustom<AssetAwaitingInventory>(() => CustomPropertyHelper.GetAllCustomPropertiesInfoForObject(9));
      return result;
    }


    public IEnumerable<AssetsListModel> GetChangedDevice()
    {
      // Keeps only rows whose AssetComplianceStatusID is 3.
      var result = Session.QueryCustom<AssetsListModel>(() => CustomPropertyHelper.GetAllCustomPropertiesInfoForObject(9)).Where(cd => cd.AssetComplianceStatusID == 3);
      return result;
    }

    public IEnumerable<SubAssetsListModel> GetSubAssets(int? assetId, ListChanges<int> changes)
    {
      // Binds the sub-asset grid model to the asset's table function, passing the client's pending
      // changes as @Changes; this must run before the Query call below, which reads from that
      // binding.
      Session.SetChangesTableFunction<SubAssetsListModel, int>("dbo.Grid_SubassetListModelbyAsset({0}, @Changes)", changes, assetId);

      var result = Session.Query<SubAssetsListModel>();
      return result;
    }


    public IEnumerable<AssetSearchModel> SearchAssets(string searchText)
    {
      SearchQueryable<AssetSearchModel> result = new SearchQueryable<AssetSearchModel>(Session.Query<AssetSearchModel>(), searchText);
      return result;
    }

    public IEnumerable<AssetsListModel> SearchSubAssets(string searchText, string searchParam)
    {
      // Parses the already-chosen IDs, e.g. "\"4\",\"7\"" loses its quotes to become "4,7" and
      // then the array [4, 7].
      var assetIds = searchParam.Replace("\"","").Split(',').Select(x => x.ConvertTo<int>()).ToArray();
      // Excludes those IDs so assets already picked are not offered again, then applies the text
      // search.
      var result = new SearchQueryable<AssetsListModel>(Session.Query<AssetsListModel>().Where(a => !assetIds.Contains(a.AssetID)), searchText);
      return result;
    }

    public CreateAsset GetEmptyAssetForCreate()
    {
      // Preselects type key 1 from the unfiltered type list, which orders managed types first.
      var createAsset = new CreateAsset
      {
        Asset_Type = new StringWithKey<int>(1, GetAssetTypes())
      };

      return createAsset;
    }

    [Cache(CacheScope.GlobalList, 3600)]
    public IList<KeyValuePair<int, bool>> GetAssetTypesManagedType()
    {
      // AsEnumerable moves pair construction into memory, so only the two columns are read through
      // the query.
      var result = Session.Query<AssetType>()
        .AsEnumerable()
        .Select(t => new KeyValuePair<int, bool>(t.AssetTypeID, t.ManagedType)).ToList();

      return result;
    }


    /// <summary>
    /// Cached per culture, as the type names come from the localized model.
    /// </summary>
    [Cache(CacheScope.CultureList, 3600, "Culture")]
    public IList<KeyValuePair<object, string>> GetAssetTypes(bool? isManaged = null)
    {
      IQueryable<AssetTypeI18N> assetTypes = Session.Query<AssetTypeI18N>();

      // Null gives every type, managed first then by name; true or false gives only that kind,
      // sorted by name.
      assetTypes = isManaged == null
        ? assetTypes.OrderByDescending(t => t.ManagedType).ThenBy(t => t.AssetTypeName)
        : assetTypes.Where(t => t.ManagedType == isManaged).OrderBy(t => t.AssetTypeName);

      var result = assetTypes.AsEnumerable().Select(t => new KeyValuePair<object, string>(t.AssetTypeID, t.AssetTypeName)).ToList();

      return result;
    }

    [Cache(CacheScope.CultureList, 3600, "Culture")]
    public IList<KeyValuePair<object, string>> GetManagedAssetTypesWithBitwiseValue()
    {
      // Keys are BitwiseValue rather than AssetTypeID, so callers receive different key values
      // from this list than from GetAssetTypes.
      var result = Session.Query<AssetTypeI18N>()
        .Where(t => t.ManagedType)
        .OrderBy(t=>t.AssetTypeName)
        .AsEnumerable()
        .Select(t => new KeyValuePair<object, string>(t.BitwiseValue, t.AssetTypeName)).ToList();

      return result;
    }

    public AssetsEditModel GetAssetForEdit(int assetId)
    {
      // An ID of 0 means a new asset, so an empty model with no preset type is returned.
      if (assetId == 0)
      {
        return m_persistence.LoadEmpty(null);
      }

      return m_persistence.Load(assetId);
    }

    public AssetsEditModel GetAssetsForEdit(int[] assetIds)
    {
      return m_persistence.LoadMultiple(assetIds);
    }

    public AssetsEditModel GetEmptyAssetForEdit(int assetTypeId)
    {
      return m_persistence.LoadEmpty(assetTypeId);
    }

    public IEnumerable<AssetHistoryListModel> GetAssetHistory(int? assetId)
    {
      var result = Session.GetHistoryModel<AssetHistoryListModel>(h => h.AssetID == assetId);
        
      return result;
    }

    public void SaveAsset(AssetsEditModel asset)
    {
      m_persistence.Save(asset);
    }

    public int DeleteAsset(int[] assetIds)
    {
      // Only IDs the current user may delete reach persistence; if 5 are requested and 3 are
      // permitted, 3 are deleted and 3 is returned.
      List<int> allowedToDelete = Session.GetKeysByCurrentUser<Asset>(assetIds, "delete");
      m_persistence.DeleteMultiple(allowedToDelete.ToArray());

      return allowedToDelete.Count;
    }


    public void SetModelForEdit(AssetsEditModel model)
    {
      m_persistence.RefreshModel(model);
    }

    public IEnumerable<ContractPaymentTreeListModel> GetContractsAndRelatedPaymentSchedules(int? assetId, ListChanges<string, ContractPaymentTreeListModel> changes)
    {
      // The callback runs when the grid executes, so the function arguments reflect the grid's
      // tree mode and expanded rows at that moment.
      GridQueryable<ContractPaymentTreeListModel> contractPaymentSchedule = new GridQueryable<ContractPaymentTreeListModel>(Session.Query<ContractPaymentTreeListModel>(),
      (wrapper, query) =>
      {
        // No expanded IDs becomes an empty list, and null changes become an empty change set, so
        // both XML arguments are always supplied.
        var expandedIdXml = (wrapper.ExpandedIds != null ? wrapper.ExpandedIds.Cast<string>() : new List<string>()).ToXml();
        var changesXml = (changes ?? new ListChanges<string, ContractPaymentTreeListModel>()).ToXml();

        Session.OverrideTableName<ContractPaymentTreeListModel>("dbo.Grid_ContractPaymentListModelbyAsset({0}, {1}, {2}, {3})",
          assetId, wrapper.IsTree, new XpoXmlValue(changesXml), new XpoXmlValue(expandedIdXml));

        // The query is returned unchanged; only the table it reads from was redirected.
        return query;
      }, null);

      return contractPaymentSchedule;
    }
    public IEnumerable<ContractPurchaseListModel> GetPurchases(int? assetId, ListChanges<int> changes)
    {
      // Same binding pattern as the sub-asset grid: the function must be set before Query is
      // called.
      Session.SetChangesTableFunction<ContractPurchaseListModel, int>("dbo.Grid_PuchaseListModelbyAsset({0}, @Changes)", changes, assetId);

      var result = Session.Query<ContractPurchaseListModel>();
      return result;
    }

    public IEnumerable<AssetsLicensesListModel> GetLicences(int? licencesId, ListChanges<int> changes)
    {
      List<AssetsLicensesListModel> result =  new List<AssetsLicensesListModel>();

      AssetsLicensesListModel model = new AssetsLicensesListModel();

      model.Name = "Test";
      model.SoftwareLicenseID = 1;
      model.Type = 2;
      model.Version = "1.2.0";

      result.Add(model);

      return result;
    }

    public IEnumerable<PurchaseSearchModel> SearchPurchases(string searchText)
    {
      SearchQueryable<PurchaseSearchModel> result = new SearchQueryable<PurchaseSearchModel>(Session.Query<PurchaseSearchModel>(), searchText);
      return result;
    }

    public bool LinkInventory(int complianceComputerID, int assetID)
    {
      // The link happens only if the user may modify that computer; otherwise nothing changes and
      // false is returned.
      var validComputerIDs = GetModifiableComputers(new[] { complianceComputerID });

      if (validComputerIDs.Any())
      {
        m_persistence.LinkInventory(complianceComputerID, assetID);
        return true;
      }
      return false;
    }

    public int LinkInventory(ComputerAssetMatchCollection matchCollection)
    {
      // create a dictionary of the keys, so we can look up if they are valid or not
      Dictionary<int, int> idsToLink =
        GetModifiableComputers(
          matchCollection.Select(m => m.NewComputerID).ToArray())
          .Distinct()
          .ToDictionary(id => id, id => id);

      // Now for the matches that are valid, select them out.

      // create a new collection for just the ones that we are going to process
      var processedMatches = new ComputerAssetMatchCollection();
      // The return value counts distinct permitted computer IDs, not matches; two matches sharing
      // permitted computer 12 are both dispatched but yield a count of 1.
      processedMatches.AddRange(matchCollection.Where(m => idsToLink.ContainsKey(m.NewComputerID)));

      // dispatch them
      m_persistence.LinkInventory(processedMatches);

      // count of processed items for display
      return idsToLink.Count;
    }

    public bool UnlinkInventory(int computerID)
    {
      // True only when the single ID passed the permission filter and was sent for unlinking.
      int result = UnlinkInventory(new int[] { computerID });

      return result > 0;
    }

    public int UnlinkInventory(int[] computerIDs)
    {
      var permittedComputers = GetModifiableComputers(computerIDs);
      // Unpermitted IDs are dropped silently; the count returned is of permitted computers only.
      m_persistence.UnlinkInventory(permittedComputers);

      return permittedComputers.Length;
    }


    public List<int> CreateAssetFromComputer(int[] computerIDs, int? assetTypeID)
    {
      m_persistence.CreateAssetFromInventory(computerIDs, assetTypeID);


      return null;

    }

    public IEnumerable<AssetSerialNumListModel> GetAssetForSerialNumber()
    {
      return null;
    }

    public IEnumerable<AssetSerialNumListModel> GetDuplicateAssets(int[] assetId)
    {
      // The ID array is formatted into a single function argument, and ToList runs the query
      // immediately while this override is in effect.
      Session.OverrideTableName<AssetSerialNumListModel>("Grid_DuplicateAssetListModel({0})", MultiEditHelper.FormatListOfIDs(assetId));
      var result = Session.Query<AssetSerialNumListModel>().ToList();

      return result;
    }

    public IEnumerable<ComputerSearchModel> SearchForComputers(string searchText)
    {
      // Computers in Deleted status are excluded before the text search is applied.
      var matches = Session
        .Query<ComputerSearchModel>()
        .Where(c => c.ComplianceComputerStatusID != (int)ComplianceComputerStatus.Deleted);

      var searchQueryable = new SearchQueryable<ComputerSearchModel>(matches, searchText);
      return searchQueryable;
    }

    public IEnumerable<AssetChangesListModel> ProcessChanges(int? computerId)
    {
      // Only history rows for this computer that still await approval are returned.
      var result = Session.GetHistoryModel<AssetChangesListModel>(h => h.ComplianceComputerID == computerId && h.NeedsApproval);

      return result;
    }

    public void AcceptChanges(int computerId, int[] assetChangeIds)
    {
      // If the user may not modify the computer, the whole call does nothing.
      var permittedComputers = GetModifiableComputers(new[] { computerId });

      if (permittedComputers.Any())
      {
        var changes = new ComplianceHistoryCollection();

        foreach (int id in assetChangeIds)
        {
          ComplianceHistory change = DatabaseLayer.ComplianceHistory.GetByID(id);

          // Unknown IDs and changes belonging to another computer are skipped, so only history of
          // the permission-checked computer is approved.
          if (change == null || change.ComplianceComputerID != computerId)
          {
            continue;
          }

          change.NeedsApproval = false;
          // Marking the row Modified is what makes SaveAll write the cleared approval flag.
          change.ModifyState = DatabaseObject.ModifyStates.Modified;

          changes.Add(change);
        }

        DatabaseLayer.ComplianceHistory.SaveAll(changes);
        // Runs after the save so the recomputed compliance status sees the newly approved changes.
        DatabaseLayer.Procedures.AssetUpdateComplianceStatusForComputerID(computerId);
      }
    }

    public void AcceptAllChanges(int[] computerIds)
    {
      var permittedComputers = GetModifiableComputers(computerIds);

      // One procedure call per permitted computer; IDs failing the check are skipped without
      // error.
      foreach (int computerId in permittedComputers)
      {
        DatabaseLayer.Procedures.AssetAcceptAllChangesByComputerID(computerId);
      }
    }


    private int[] GetModifiableAssets(IEnumerable<int> assetIds)
    {
      return Session.GetKeysByCurrentUser<Asset>(assetIds, "modify").ToArray();
    }

    /// <summary>
    /// Returns the subset of the given computer IDs the current user may modify; every
    /// inventory-changing method filters through it.
    /// </summary>
    private int[] GetModifiableComputers(IEnumerable<int> computerIds)
    {
      return Session.GetKeysByCurrentUser<ComplianceComputer>(computerIds, "modify").ToArray();
    }
  }
}
