/*
 * Application service for purchase records (purchase order details) and their links to software
 * licenses. Read methods point the shared session at grid views or table-valued functions and
 * return queries. Writes delegate edit models to the persistence strategy and then re-run
 * maintenance alerts for the licenses affected. GetEntitlementDetails builds an
 * EntitlementTransactionBuilderModel with SKU, candidate license, subscription and maintenance
 * defaults. ProcessEntitlementTransactions takes that model back, writes transactions,
 * other-candidate rows, recommendations and purchase dates, then either runs the automation engine
 * or creates a new license and relinks to it. Each OverrideTableName call must run just before the
 * Session.Query it redirects, because both act on the same session.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Linq;
using System.Xml;
using DevExpress.Data.Filtering;
using DevExpress.Xpo;
using GalveTix.Compliance.Database.API;
using Welrotec.Web.Core;
using Welrotec.Web.Core.Models;
using Welrotec.Web.Core.Persistence;
using Welrotec.Web.Data;
using Welrotec.Web.Data.ViewModels;
using Welrotec.Web.Data.ViewModels.Purchases;
using Welrotec.Web.Logic.Persistence;
using Welrotec.Web.Logic.Properties;
using Welrotec.Web.Logic.Services.BatchProcesses;
using Welrotec.Web.Logic.Services.SystemSettings;
using GalveTix.Compliance.Common;
using GalveTix.Compliance.Database.API.Properties;
using GalveTix.Compliance.Logic.Core.API;
using GalveTix.Compliance.Logic.Core.API.InfosAndCollections;
using GalveTix.Compliance.Logic.Core.API.Licensing;
using GalveTix.Compliance.Logic.Core.Impl;
using GalveTix.Compliance.Logic.Core.Impl.Licensing;
using GalveTix.Database.API;
using GalveTix.Database.Xpo;
using Welrotec.Web.Logic.Services.Licenses;

namespace Welrotec.Web.Logic.Services.Purchases
{
    /// <summary>
    /// Session and DatabaseLayer are not declared here, so they come from the base class. Every
    /// query in this class runs through them. This means the table-name overrides set by one method
    /// stay on the session that later methods use.
    /// </summary>
    public class PurchasesService : LogicServiceBase<IPurchasesService>, IPurchasesService
    {
        #region Private Methods

        /// <summary>
        /// Copies the license ID and the six match fields of a transaction onto a candidate row, so
        /// the license that sat on the transaction stays recorded as an alternative before the
        /// transaction is pointed elsewhere. The same instance is returned so callers can pass the
        /// call straight into Add.
        /// </summary>
        private GalveTix.Compliance.Database.API.EntitlementTransactionOtherCandidate CreateOtherCandidate(GalveTix.Compliance.Database.API.EntitlementTransactionOtherCandidate candidate, GalveTix.Compliance.Database.API.EntitlementTransaction transaction, bool isUpgrade)
        {
            candidate.SoftwareLicenseID = transaction.SoftwareLicenseID;
            candidate.LicenseNameMatched = transaction.LicenseNameMatched;
            candidate.PrimaryApplicationMatched = transaction.PrimaryApplicationMatched;
            candidate.AnyApplicationMatched = transaction.AnyApplicationMatched;
            candidate.MaintenanceSettingsMatched = transaction.MaintenanceSettingsMatched;
            candidate.EnterpriseGroupMatched = transaction.EnterpriseGroupMatched;
            candidate.NumberOfVersionsDifferent = transaction.NumberOfVersionsDifferent;

            // A zero key marks a row that is not stored yet, as with EntitlementTransactionID at
            // the save check in ProcessEntitlementTransactions. Only such new rows get bound to
            // the transaction and given an upgrade direction. A stored candidate keeps its owner
            // and its UpgradeFrom value, and only has its match data refreshed.
            if (candidate.EntitlementTransactionOtherCandidateID == 0)
            {
                candidate.EntitlementTransactionID = transaction.EntitlementTransactionID;
                candidate.UpgradeFrom = isUpgrade;
            }

            return candidate;
        }

        /// <summary>
        /// Narrows the requested IDs to those the current user may modify. IDs without that right
        /// are dropped from the result rather than reported. ProcessEntitlementTransactions and the
        /// three recalculation methods therefore act on a subset when some purchases are not
        /// modifiable.
        /// </summary>
        private int[] GetModifiablePurchases(IEnumerable<int> purchaseIds)
        {
            return Session.GetKeysByCurrentUser<GalveTix.Compliance.Database.API.PurchaseOrderDetail>(purchaseIds, "modify").ToArray();
        }
        #endregion

        /// <summary>
        /// Object-type key passed to CustomPropertyHelper by all three QueryCustom calls in this
        /// class. It is the one value that ties the purchase grids to the same custom-property
        /// definitions.
        /// </summary>
        private const int PurchaseOrderDetailCustomPropertyType = 20;

        /// <summary>
        /// Owns loading, creating, saving and transferring PurchaseEditModel instances. The edit
        /// methods here only forward to it, and SavePurchase adds alert processing on top.
        /// </summary>
        private PurchaseEditPersistenceStrategy m_persistence;
        /// <summary>
        /// Not null-checked in the constructor. RecalculateASAPPurchases and
        /// HasPendingRecommendationsRecalculation dereference it, so it must be supplied for those
        /// calls.
        /// </summary>
        private IBatchProcessService m_batchProcessService;
        private ISystemSettingsService m_systemSettings;
        /// <summary>
        /// Not null-checked in the constructor either. Only the upgrade branch of SearchForLicenses
        /// uses it, to read license definitions and look up software titles by name.
        /// </summary>
        private ILicensesService m_licensesService;

        public PurchasesService(IComplianceDatabaseLayer databaseLayer, PurchaseEditPersistenceStrategy persistence, IBatchProcessService batchProcessService, ISystemSettingsService systemSettings, ILicensesService licensesService)
            : base(databaseLayer)
        {
            // Only these two dependencies are validated. The batch-process and licenses services
            // may arrive null, and that only matters once a method that uses them is called.
            Ensure.ArgumentNotNull("persistence", persistence);
            Ensure.ArgumentNotNull("system settings", systemSettings);
            m_persistence = persistence;
            m_batchProcessService = batchProcessService;
            m_systemSettings = systemSettings;
            m_licensesService = licensesService;
        }

        /// <summary>
        /// Returns all purchases.
        /// </summary>
        /// <returns>A collection of PurchaseListModel objects.</returns>
        public IEnumerable<PurchaseListModel> GetAllPurchases()
        {
            // Redirects PurchaseListModel to the general purchase grid. GetAllPurchasesByStatus
            // and GetUnidentifiedPurchases query the same model type, so the source a later
            // PurchaseListModel query reads from depends on which override ran last on this
            // session.
            Session.OverrideTableName<PurchaseListModel>("dbo.Grid_PurchaseListModel");
            // The custom-property info is handed over as a delegate rather than a value, so
            // QueryCustom gets the column definitions for object type 20 only when it needs them.
            // The result stays a query, not a loaded list.
            var result = Session.QueryCustom<PurchaseListModel>(() => CustomPropertyHelper.GetAllCustomPropertiesInfoForObject(PurchaseOrderDetailCustomPropertyType));
            return result;
        }

        /// <summary>
        /// Returns all purchases filtered by provided status.
        /// </summary>
        /// <returns>A collection of PurchaseListModel objects.</returns>
        public IEnumerable<PurchaseListModel> GetAllPurchasesByStatus(int p_Status)
        {
            // Sets no table override of its own. The status filter is applied to whatever source
            // PurchaseListModel is mapped to at that moment on the session.
            return Session.Query<PurchaseListModel>().Where(pl => pl.StatusID == p_Status);
        }

        /// <summary>
        /// Returns all purchases that are awaiting actions.
        /// </summary>
        /// <returns>A collection of PurchaseListModel objects.</returns>
        public IEnumerable<PurchaseListModel> GetUnidentifiedPurchases()
        {
            // Points PurchaseListModel at the grid of unidentified purchases. The returned query
            // reads from that grid until another method overrides the name again.
            Session.OverrideTableName<PurchaseListModel>("dbo.Grid_UnidentifiedPurchaseListModel");
            return Session.Query<PurchaseListModel>();
        }

        /// <summary>
        /// Returns processed purchases (i.e. EntitlementTransaction).
        /// </summary>
        /// <returns>A collection of EntitlementTransactionProcessedListModel objects.</returns>
        public IQueryable<EntitlementTransactionProcessedListModel> GetProcessedPurchases()
        {
            // Returned as IQueryable so callers can keep composing in the database. GetSKUDetails
            // does this, applying Any with a SKU comparison directly to this query.
            var result = Session.QueryCustom<EntitlementTransactionProcessedListModel>(() => CustomPropertyHelper.GetAllCustomPropertiesInfoForObject(PurchaseOrderDetailCustomPropertyType));
            return result;
        }

        /// <summary>
        /// Searches for matching purchases.
        /// </summary>
        /// <param name="searchText"></param>
        /// <returns>A collection of PurchaseSearchModel objects.</returns>
        public IEnumerable<PurchaseSearchModel> SearchForPurchases(string searchText, string softwareLicenseIDList = null)
        {
            // SearchQueryable applies the free-text search to the base query. Every return path
            // below filters this wrapped query further, so the search text always applies.
            SearchQueryable<PurchaseSearchModel> purchasesToReturn = new SearchQueryable<PurchaseSearchModel>(Session.Query<PurchaseSearchModel>(), searchText);

            // The filter is skipped for null or blank input and for the literal two-character
            // string of two double quotes, which is what an empty quoted list arrives as. In all
            // three cases the plain search result is returned.
            if (!string.IsNullOrWhiteSpace(softwareLicenseIDList) && softwareLicenseIDList != @"""""")
            {
                var csvStrings = softwareLicenseIDList.Split(',');
                // Each entry has surrounding double quotes trimmed and is parsed as an integer:
                // the input "5","7" becomes [5, 7]. A non-numeric entry makes Convert.ToInt32
                // throw, so the list must hold only quoted or bare integers.
                var licenses = csvStrings.Select(n => Convert.ToInt32(n.Trim('"'))).ToArray();

                // Finds transactions on the given licenses whose recommendation state ID is 4.
                // These identify the purchases already tied to those licenses.
                var entitlements = this.DatabaseLayer.Session.Query<GalveTix.Compliance.Database.API.EntitlementTransaction>().Where(et => licenses.Contains(et.SoftwareLicenseID) && et.EntitlementRecommendationStateID == 4);
                var purchaseOrderIDs = entitlements.Select(p => p.PurchaseOrderDetailID).ToArray();
                var purchases = this.DatabaseLayer.Procedures.PurchaseOrderDetailGetMany(purchaseOrderIDs);

                // Filtering happens only when at least one of those linked purchases has detail
                // type 10. Otherwise the plain search result is returned even though the license
                // list was supplied.
                if (purchases.Select(p => p.PurchaseOrderDetailTypeID).Contains(10))
                {
                    // Collects the purchase-order IDs of the type-10 purchases found above. They
                    // are read back through PurchaseOrderGetMany, so only orders that procedure
                    // returns are used.
                    var purchaseIds = this.DatabaseLayer.Procedures.PurchaseOrderGetMany(purchases.Where(p => p.PurchaseOrderDetailTypeID == 10).Select(p => p.PurchaseOrderID).ToArray()).Select(p => p.PurchaseOrderID).ToArray();
                    // Hides a search row only when it is both type 10 and on one of those orders.
                    // Example: order 12 holds a type-10 row and a type-3 row. The type-10 row is
                    // dropped and the type-3 row stays; rows on other orders are untouched.
                    var filteredPurchases = purchasesToReturn.Where(r => purchaseIds.Contains(r.PurchaseOrderID) == false || r.PurchaseOrderDetailTypeID != 10);
                    return filteredPurchases;
                }
            }
            return purchasesToReturn;
        }

        /// <summary>
        /// Gets a purchase for editing.
        /// </summary>
        /// <param name="key"></param>
        /// <returns>A PurchaseEditModel object matching id.</returns>
        public PurchaseEditModel GetPurchaseForEdit(int key)
        {
            // Loading, defaults and PO-based creation all live in the persistence strategy. This
            // method and the next two add nothing to its result.
            return m_persistence.Load(key);
        }

        /// <summary>
        /// Gets a new purchase for editing.
        /// </summary>
        /// <returns>A PurchaseEditModel object with default values.</returns>
        public PurchaseEditModel GetEmptyPurchaseForEdit()
        {
            return m_persistence.LoadEmpty();
        }

        /// <summary>
        /// Gets a new purchase for editing.
        /// </summary>
        /// <param name="purchaseOrderID"></param>
        /// <returns>A PurchaseEditModel object with default values.</returns>
        public PurchaseEditModel GetNewPurchaseForPO(int purchaseOrderID)
        {
            return m_persistence.CreatePurchaseEditModelForPO(purchaseOrderID);
        }

        /// <summary>
        /// Saves a purchase.
        /// </summary>
        /// <param name="purchase"></param>
        public void SavePurchase(PurchaseEditModel purchase)
        {
            //Save the purchase as it is in the database
            m_persistence.Save(purchase);
           
            //Store up a list of license IDs which we need to process alerts for because they are related to the maintenance purchase that has changed
            var affectedLicenseIDList = new List<int>();
           

            // Licenses is checked for null because a model may come back without a license list.
            // In that case only the links now stored in the database are used for alert
            // processing.
            if (purchase.Licenses != null)
            {
                //Get "old" license ids which have been removed from this purchase (these are still stored in the database)
                //This will either be from the way the UI handles linking and unlinking, or because we've deleted somewhere
                //in the middle of the grid which causes other rows to change their positions (delete and insert after delete)
                affectedLicenseIDList.AddRange(purchase.Licenses.Removed.Select(l => l.LicenseID.GetValueOrDefault()));
            }

                
            //Get "new" license ids which are currently stored in the datbase, and add to list for alert processing.
            affectedLicenseIDList.AddRange(GetRelatedLicenseIDs(purchase.PurchaseOrderDetailID));

            // A license that was unlinked and then linked again appears in both sources. Distinct
            // sends it once: [4, 9] plus [9, 11] becomes [4, 9, 11].
            affectedLicenseIDList = affectedLicenseIDList.Distinct().ToList();

            // The alert procedure is called only when at least one license is affected, so a
            // purchase with no license links causes no extra database call.
            if (affectedLicenseIDList.Any())
            {
                DatabaseLayer.Procedures.ProcessAlertsForSoftwareLicensesRelatedToMaintenancePurchases(affectedLicenseIDList.ToArray());
            }
        }

        /// <summary>
        /// Transfers purchase to purchase order from which it was deleted.
        /// </summary>
        /// <param name="purchase"></param>
        public void TransferPurchase(PurchaseEditModel purchase)
        {
            m_persistence.Transfer(purchase);
        }

        /// <summary>
        /// Deletes purchases.
        /// </summary>
        /// <param name="ids">A collection of ids</param>
        public int DeletePurchases(IEnumerable<int> ids)
        {
            // Checked explicitly because ids is enumerated several times below. Passing null fails
            // here instead of partway through.
            Ensure.ArgumentNotNull("ids", ids);

            // Keeps only the IDs the current user may delete. The count returned at the end is
            // this subset, which can be smaller than the number of IDs passed in.
            var deletable = Session.GetKeysByCurrentUser<GalveTix.Compliance.Database.API.PurchaseOrderDetail>(ids, "delete");
            
            //Store up a list of license IDs which we need to process alerts for because they are related to the maintenance purchases that are going to be deleted
            var affectedLicenseIDList = new List<int>();
            // Licenses are gathered for every ID passed in, including ones the user may not
            // delete. This happens before the delete, while the related-license grid can still
            // find the links.
            foreach (var id in ids)
            {
                // Each call re-points PurchaseLicenseListModel at the per-purchase function with
                // empty changes. The result is the stored links of that purchase only.
                affectedLicenseIDList.AddRange(GetRelatedLicenses(id, null).Select(l => l.LicenseID));
            }
            
            // Deletes only the permitted IDs in one procedure call. The boolean flag is passed
            // through to the procedure unchanged.
            DatabaseLayer.Procedures.PurchaseOrderDetailDeleteMany(deletable.ToArray(), true);

            // Unlike SavePurchase, the IDs here are not made distinct, so a license linked to
            // several deleted purchases is sent more than once.
            if (affectedLicenseIDList.Any()) //if there are any affected licenses ids in the list
            {
                DatabaseLayer.Procedures.ProcessAlertsForSoftwareLicensesRelatedToMaintenancePurchases(affectedLicenseIDList.ToArray());
            }
            return deletable.Count;
        }

        /// <summary>
        /// Delete given purchases.
        /// </summary>
        /// <param name="ids">A collection of entitlementtransactionID</param>
        public void DeletePurchasesByEntitlementTransactionIDs(IEnumerable<int> ids)
        {
            // Several transactions on one purchase map to a single purchase ID, because the lookup
            // below returns distinct IDs. Each purchase is therefore deleted once, under the same
            // delete-permission rules as DeletePurchases.
            var purchaseOrderDetailIDs = GetPurchaseOrderDetailIDsFromEntitlementTransactionIDs(ids);
            DeletePurchases(purchaseOrderDetailIDs);
        }

        /// <summary>
        /// Get given purchases.
        /// </summary>
        /// <param name="entitlementTransactionIDs">A collection of entitlementtransactionID</param>
        public int[] GetPurchaseOrderDetailIDsFromEntitlementTransactionIDs(IEnumerable<int> entitlementTransactionIDs)
        {
            // The Contains call is turned into an IN condition in the query. Example: transactions
            // 3 and 4 on purchase 20 and transaction 5 on purchase 21 give [20, 21].
            return this.DatabaseLayer.Session.Query<GalveTix.Compliance.Database.API.EntitlementTransaction>().Where(et => entitlementTransactionIDs.Contains(et.EntitlementTransactionID)).Select(et => et.PurchaseOrderDetailID).Distinct().ToArray();
        }

        private IEnumerable<int> GetRelatedLicenseIDs(int purchaseID)
        {
            // Only transactions in the Accepted recommendation state count as links here. Licenses
            // merely recommended for the purchase are left out of alert processing.
            return this.DatabaseLayer.Session.Query<GalveTix.Compliance.Database.API.EntitlementTransaction>().Where(et => et.PurchaseOrderDetailID == purchaseID && et.EntitlementRecommendationStateID == (int)GalveTix.Compliance.Database.API.EntitlementRecommendationState.Accepted).Select(et => et.SoftwareLicenseID).Distinct().ToList();
        }


        public IEnumerable<PurchaseLicenseListModel> GetRelatedLicenses(int? purchaseID, ListChanges<string, PurchaseLicenseEditModel> changes)
        {
            // The grid function receives the purchase ID, which may be null for a purchase not yet
            // saved, and the list changes serialized to XML. A null changes argument is replaced
            // by an empty ListChanges so ToXml always has an object to serialize.
            Session.OverrideTableName<PurchaseLicenseListModel>("dbo.Grid_PurchaseLicenseModelByPurchase({0}, {1})", new object[] { purchaseID, new XpoXmlValue((changes ?? new ListChanges<string, PurchaseLicenseEditModel>()).ToXml()) });
            Session.SyncDependencies(typeof(PurchaseLicenseListModel), false);

            return Session.Query<PurchaseLicenseListModel>();
        }

        public IEnumerable<PurchaseAssetListModel> GetRelatedAssets(int? purchaseID, ListChanges<int> changes)
        {
            // The changes list is bound as the @Changes parameter and the purchase ID fills the
            // first placeholder, so the asset grid covers both stored and in-progress links.
            Session.SetChangesTableFunction<PurchaseAssetListModel, int>("dbo.Grid_AssetListModelByPODetail({0}, @Changes)", changes, new object[] { purchaseID });
            IEnumerable<PurchaseAssetListModel> returnObj = Session.Query<PurchaseAssetListModel>();
            return returnObj;
        }

        /// <summary>
        /// Rebuilds the status and type selectors with their full localized option lists while
        /// keeping the key already chosen. Both ItemStatus and Type must be non-null on entry,
        /// because their Key is read.
        /// </summary>
        public void SetModelForEdit(PurchaseEditModel model)
        {
            var statuses = DatabaseLayer.PurchaseOrderDetailStatus.GetAll();
            var nameIDPairI18NCollection = new GalveTix.Compliance.Database.API.NameIDInfoI18NCollection();

            foreach (GalveTix.Compliance.Database.API.PurchaseOrderDetailStatus status in statuses)
            {
                // Each option carries its ID, resource name and default text, so the selector can
                // show localized names with the default text as fallback.
                nameIDPairI18NCollection.Add(new GalveTix.Compliance.Database.API.NameIDInfoI18N(status.PurchaseOrderDetailStatusID, status.ResourceName, status.DefaultValue));
            }

            model.ItemStatus = new StringWithKey<int>(model.ItemStatus.Key, nameIDPairI18NCollection);

            var types = DatabaseLayer.PurchaseOrderDetailType.GetAll();

            var purchaseOrderDetailTypeCollection = new GalveTix.Compliance.Database.API.NameIDInfoI18NCollection();

            foreach (GalveTix.Compliance.Database.API.PurchaseOrderDetailType type in types)
            {
                purchaseOrderDetailTypeCollection.Add(new GalveTix.Compliance.Database.API.NameIDInfoI18N(type.PurchaseOrderDetailTypeID, type.ResourceName, type.DefaultValue));
            }

            // Same rebuild as for ItemStatus, using all purchase detail types as the options.
            model.Type = new StringWithKey<int>(model.Type.Key, purchaseOrderDetailTypeCollection);
        }

        /// <summary>
        /// Gets history for the model
        /// </summary>
        public IEnumerable<PurchaseHistoryListModel> GetPurchaseHistory(int PurchaseID)
        {
            // History rows are filtered to this purchase by PurchaseOrderDetailID through the
            // session's history model support.
            return Session.GetHistoryModel<PurchaseHistoryListModel>(h => h.PurchaseOrderDetailID == PurchaseID);
        }

        /// <summary>
        /// Searches for matching licenses.
        /// </summary>
        /// <param name="searchText">Text to search by</param>
        /// <param name="purchaseOrderDetailIDsList">Comma separated list of purchase ids to filter by</param>
        /// <param name="isUpgrade">Whether licenses to upgrade from are searched</param>
        /// <returns>A collection of LicenseSearchModel objects.</returns>
        public IEnumerable<LicenseSearchModel> SearchForLicenses(string searchText, string purchaseOrderDetailIDsList = null, bool isUpgrade = false)
        {
            // Every return below narrows this search-filtered query, so the text search always
            // applies whichever branch runs.
            SearchQueryable<LicenseSearchModel> licensesToReturn = new SearchQueryable<LicenseSearchModel>(Session.Query<LicenseSearchModel>(), searchText);

            // Uses the same guard as SearchForPurchases. Null, blank, or a bare pair of double
            // quotes returns the unfiltered search at the end.
            if (!string.IsNullOrWhiteSpace(purchaseOrderDetailIDsList) && purchaseOrderDetailIDsList != @"""""")
            {
               

                var csvStrings = purchaseOrderDetailIDsList.Split(',');
                // Parses the quoted ID list in the same way: "3","8" becomes [3, 8], and a
                // non-numeric entry throws.
                var purchases = csvStrings.Select(n => Convert.ToInt32(n.Trim('"'))).ToArray();
                var purchaseOrderInfo = this.DatabaseLayer.Procedures.PurchaseOrderDetailGetMany(purchases);
                
                // Two separate rules follow. Without isUpgrade, licenses already accepted on
                // Baseline purchases of the same orders are excluded. With isUpgrade, results are
                // limited to purchased licenses, and further to upgradeable titles when SKUs are
                // present.
                if(!isUpgrade)
                {
                    // The exclusion runs only when at least one of the given purchases is itself
                    // Baseline. If none is, control falls through and the unfiltered search is
                    // returned.
                    if (purchaseOrderInfo.Where(p => p.PurchaseOrderDetailTypeID == (int)GalveTix.Compliance.Database.API.PurchaseOrderDetailType.Baseline).Count() > 0)
                    {
                        // Order IDs are taken from all the given purchases, not only the Baseline
                        // ones. Baseline purchases on any of those orders therefore count toward
                        // the exclusion.
                        var purchaseOrderIds = purchaseOrderInfo.Select(p => p.PurchaseOrderID).ToArray();
                        var baselinePurchaseIds = this.DatabaseLayer.Session.Query<GalveTix.Compliance.Database.API.PurchaseOrderDetail>().Where(p => purchaseOrderIds.Contains(p.PurchaseOrderID) && p.PurchaseOrderDetailTypeID == (int)GalveTix.Compliance.Database.API.PurchaseOrderDetailType.Baseline).Select(p => p.PurchaseOrderDetailID).ToArray();
                        // Licenses with an Accepted transaction on any of those Baseline purchases
                        // are collected. Non-accepted recommendations do not block a license.
                        var notAllowedLicenseIds = this.DatabaseLayer.Session.Query<GalveTix.Compliance.Database.API.EntitlementTransaction>().Where(et => baselinePurchaseIds.Contains(et.PurchaseOrderDetailID) && et.EntitlementRecommendationStateID == (int)GalveTix.Compliance.Database.API.EntitlementRecommendationState.Accepted).Select(et => et.SoftwareLicenseID).ToArray();
                        // Example: Baseline purchases on the same order already accepted licenses
                        // 5 and 6. Searching for a Baseline purchase on that order then offers
                        // every matching license except 5 and 6.
                        var filteredLicenses = licensesToReturn.Where(r => notAllowedLicenseIds.Contains(r.SoftwareLicenseID) == false);
                        return filteredLicenses;
                    }
                }
                else
                {
                    // Only purchases that have a SKU contribute. SoftwareSkuID is read after
                    // checking SoftwareSkuIDNullable, so purchases without a SKU never reach that
                    // conversion.
                    var skuIDs = purchaseOrderInfo.Where(p => p.SoftwareSkuIDNullable.HasValue).Select(p => Convert.ToInt32(p.SoftwareSkuID)).ToArray();
                    // When none of the purchases has a SKU, control drops to the final upgrade
                    // return, which only requires Purchased to be at least 1.
                    if (skuIDs.Count() > 0)
                    {
                        var tempSoftwareTitlePurchaseLicenses = new SoftwareTitleLicenseCollection();
                        //For all purchases for software skus, get software titles associated with the accociated software license definition.
                        //Then download list of software titles(of Title Rank equal to one) that can be upgraded from ones associated to purchase order details. 
                        //Then check if the licenses associated with purchase order contain one of the software titles chomputed from SKUs. 
                        var softwareSkus = this.DatabaseLayer.Procedures.SoftwareSkuGetAllByManyIDs(skuIDs);
                        // A null SKU collection skips the title logic as well, leaving only the
                        // Purchased filter at the end of the upgrade branch.
                        if (softwareSkus != null)
                        {
                            List<int> skuSoftwareTitles = new List<int>();
                            List<int> upgradeableTitleIDs = new List<int>();
                            foreach (var softwareSku in softwareSkus)
                            {
                                //get software titles associated with sku.
                                var licDef = m_licensesService.GetSoftwareLicenseDefinition(softwareSku.SoftwareLicenseDefinitionID);
                                // SKUs whose license definition cannot be found are skipped. They
                                // add no titles and cause no error.
                                if (licDef != null)
                                {
                                    // The stored license definition is decrypted into XML. The
                                    // primaryApplication attribute is read from the first child of
                                    // the document element, and its value is a software title
                                    // name.
                                    var xmlDef = XmlDefinitionHelper.CreateFromEncrypted(licDef.LicenseDefinition);
                                    var xmlLicDefAppTitles = xmlDef.DocumentElement.FirstChild.Attributes["primaryApplication"];
                                    if (xmlLicDefAppTitles != null)
                                    {
                                        var softwareTitle = m_licensesService.GetSoftwareTitle(xmlLicDefAppTitles.Value);

                                        // The title name is resolved to an ID and added once, so
                                        // several SKUs sharing one primary application add a
                                        // single entry.
                                        if (softwareTitle != null && !skuSoftwareTitles.Contains(softwareTitle.SoftwareTitleID))
                                            skuSoftwareTitles.Add(softwareTitle.SoftwareTitleID);

                                    }
                                }
                            }
                             if(skuSoftwareTitles.Count()>0)
                             {
                                foreach(var skuSoftwareTitle in skuSoftwareTitles)
                                {
                                    // The stored procedure is called once per collected title,
                                    // with that title as the first positional argument. The order
                                    // and meaning of the remaining arguments are fixed by the
                                    // procedure, so they must stay in this order.
                                    var manySoftwareTitlesByLicDef = DatabaseLayer.CreateXpoSession().GetObjectsFromSproc<SoftwareTitleGetUpgradeDowngradeTitles>("SoftwareTitleGetUpgradeDowngradeTitles",
                                   new OperandValue(skuSoftwareTitle),
                                   new OperandValue(false),
                                   new OperandValue(null),
                                   new OperandValue(true),
                                   new OperandValue(true),
                                   new OperandValue(null),
                                   new OperandValue(true),
                                   new OperandValue(null), //Greater than equal
                                   new OperandValue(false), //AppTitle
                                   new OperandValue(null), //AppVersion
                                   new OperandValue(false), //includeCurrent
                                   new OperandValue(false), //maintenance provided
                                   new OperandValue(null), //MaintenanceEndDate
                                   new OperandValue(false), //Maintenance Not Provided
                                   new OperandValue(null));
                                   if (manySoftwareTitlesByLicDef != null)
                                    {
                                        // Only returned titles with Ranking greater than 1 are
                                        // kept. Their IDs are appended across all titles, and
                                        // duplicates are removed when the list is used below.
                                        upgradeableTitleIDs.AddRange(manySoftwareTitlesByLicDef.Where(t => t.Ranking > 1).Select(t => Convert.ToInt32(t.SoftwareTitleID)));
                                    }

                                }
                             }
                            //find all upgradeable licenses of softwaretitles are pointed to by purchase order items
                            if (upgradeableTitleIDs.Count() > 0)
                            {
                                // Licenses linked to the upgradeable titles replace the empty
                                // collection created earlier. If no titles qualify, that empty
                                // collection stays and no license is acceptable.
                                tempSoftwareTitlePurchaseLicenses = this.DatabaseLayer.Procedures.SoftwareTitleLicenseGetByManySoftwareTitleIDs(upgradeableTitleIDs.Distinct().ToArray());
                            }
                            // all licenses from purchase orders that have software titles  in the above list are acceptable (do not include licenses that are purchased to from  different purchase orders )
                            List<int> acceptableLicenseIDs = new List<int>();
                            if (tempSoftwareTitlePurchaseLicenses != null)
                            {
                                acceptableLicenseIDs.AddRange(tempSoftwareTitlePurchaseLicenses.Select(s => s.SoftwareLicenseID).Distinct());
                            }
                            // Requires both a purchased license and membership in the acceptable
                            // list. An empty acceptable list returns no rows at all, even when the
                            // text search matches.
                            var filteredLicenses = licensesToReturn.Where(r => r.Purchased >= 1 && acceptableLicenseIDs.Contains(r.SoftwareLicenseID));
                            return filteredLicenses;
                        }
                        
                    }

                    // Reached when the purchases have no SKU or the SKU lookup returns null. Any
                    // license with Purchased of at least 1 is offered.
                    return licensesToReturn.Where(r => r.Purchased >= 1);
                }
                
            }
            // Reached with no usable ID list, or in the non-upgrade case when none of the
            // purchases is Baseline.
            return licensesToReturn;
        }

        /// <summary>
        /// Searches for matching assets.
        /// </summary>
        /// <param name="searchText">Text to search by</param>
        /// <returns>A collection of AssetSearchModel objects.</returns>
        public IEnumerable<AssetSearchModel> SearchForAssets(string searchText)
        {
            // The asset search has no extra filtering; the free-text search is the only
            // restriction.
            SearchQueryable<AssetSearchModel> assetsToReturn = new SearchQueryable<AssetSearchModel>(Session.Query<AssetSearchModel>(), searchText);
            return assetsToReturn;
        }


        /// <summary>
        /// Returns all unprocessed purchases.
        /// </summary>
        /// <returns>A collection of EntitlementTransactionUnprocessedListModel objects.</returns>
        public IEnumerable<EntitlementTransactionUnprocessedListModel> GetAllPendingPurchases()
        {
            // Pending and deferred results are drawn from the same unprocessed grid and split on
            // IsDeferred. Every unprocessed row appears in exactly one of the two lists.
            var result = Session.QueryCustom<EntitlementTransactionUnprocessedListModel>(() => CustomPropertyHelper.GetAllCustomPropertiesInfoForObject(PurchaseOrderDetailCustomPropertyType)).Where(e => !e.IsDeferred);
            return result;
        }

        /// <summary>
        /// Returns all deferred purchases.
        /// </summary>
        /// <returns>A collection of EntitlementTransactionUnprocessedListModel objects.</returns>
        public IEnumerable<EntitlementTransactionUnprocessedListModel> GetAllDeferredPurchases()
        {
            // The complement of GetAllPendingPurchases: only rows flagged IsDeferred.
            var result = Session.QueryCustom<EntitlementTransactionUnprocessedListModel>(() => CustomPropertyHelper.GetAllCustomPropertiesInfoForObject(PurchaseOrderDetailCustomPropertyType)).Where(dp => dp.IsDeferred);
            return result;
        }

        /// <summary>
        /// Returns an EntitlementTransactionBuilderModel populated for the given purchases.
        /// </summary>
        /// <returns>A populated EntitlementTransactionBuilderModel</returns>
        public EntitlementTransactionBuilderModel GetEntitlementDetails(int[] purchaseOrderDetailIds, int typeId, int[] licenseIds)
        {
            // Builds the defaults the processing screen starts from.
            // ProcessEntitlementTransactions later reads the same model back, so fields set here,
            // such as SKUs, Adjustment and the maintenance type, become its inputs unless the user
            // changes them.
            var entitlementTransactionBuilder = new EntitlementTransactionBuilderModel();

            // purchaseOrderDetailIds must not be null: it is counted, listed, used in a query, and
            // its first element may be read.
            entitlementTransactionBuilder.PurchaseCount = purchaseOrderDetailIds.Count();
            entitlementTransactionBuilder.PurchaseTypeID = typeId;
            entitlementTransactionBuilder.PurchaseOrderDetailIDs = purchaseOrderDetailIds.ToList();

            // Loads the per-purchase rows shown for editing. Their Adjustment values are what
            // ProcessEntitlementTransactions uses when more than one purchase is processed.
            entitlementTransactionBuilder.Purchases = this.DatabaseLayer.Session.Query<LinkingPurchaseListModel>().Where(p => purchaseOrderDetailIds.Contains(p.PurchaseOrderDetailID)).ToList();

            var purchaseOrders = DatabaseLayer.Procedures.PurchaseOrderDetailGetMany(purchaseOrderDetailIds);
            // Only for a single purchase are the description, the available quantity and a default
            // adjustment filled in. Example: 7 available gives AvailableEntitlements 7 and
            // Adjustment 7. With several purchases these fields keep the model's defaults.
            if (purchaseOrders.Count == 1)
            {
                var availableEntitlements = DatabaseLayer.Procedures.PurchaseOrderDetailAvailableEffectiveQuantity(purchaseOrderDetailIds[0]);

                entitlementTransactionBuilder.PurchaseDescription = purchaseOrders[0].ItemDescription;
                entitlementTransactionBuilder.AvailableEntitlements = availableEntitlements;
                entitlementTransactionBuilder.Adjustment = availableEntitlements;
            }

            // The first purchase supplies the subscription maintenance flag, the maintenance
            // fallback and the start date below. At least one given ID must resolve to a purchase,
            // because those lines dereference it.
            var purchaseOrder = purchaseOrders.FirstOrDefault();
            // Distinct SKU IDs across the purchases, so a SKU shared by several purchases is
            // loaded once.
            var skus = DatabaseLayer.Procedures.SoftwareSkuGetAllByManyIDs(purchaseOrders.Select(p => p.SoftwareSkuID).Distinct().ToArray());

            var partNos = purchaseOrders.ToLookup(p => p.SoftwareSkuID);

            // Each SKU is paired with the part number of the first purchase carrying it. Purchases
            // (SKU 7, part X) and (SKU 7, part Y) give the pair (7, X). This sequence is lazy and
            // is enumerated again each time it is read below.
            var skuPartNumbers = skus.Select(s => new KeyValuePair<int, string>(s.SoftwareSkuID, partNos[s.SoftwareSkuID].FirstOrDefault().LicensePartNo));

            SoftwareLicenseCollection softwareLicenses;
            // licenseIds is optional. Without it the upgrade-title list built at the end stays
            // empty and the license-version selector defaults to key 0.
            if (licenseIds != null && licenseIds.Count() > 0)
            {
                softwareLicenses = this.DatabaseLayer.Procedures.SoftwareLicenseGetAllByManySoftwareLicenseID(licenseIds);
            }
            else
            {
                softwareLicenses = new SoftwareLicenseCollection();
            }

            if (skuPartNumbers.Count() > 0)
            {
                // The SKU selector defaults to the first SKU. With no SKU, key 0 is used, and
                // ProcessEntitlementTransactions treats a key of 0 or less as no SKU.
                entitlementTransactionBuilder.SKUs = new StringWithKey<int>(skuPartNumbers.FirstOrDefault().Key, skuPartNumbers);
            }
            else
            {
                entitlementTransactionBuilder.SKUs = new StringWithKey<int>(0, string.Empty);
            }

            entitlementTransactionBuilder.HasSku = skus.Count() > 0;
            // Only the first SKU's type is kept. With no SKUs, FirstOrDefault gives 0.
            entitlementTransactionBuilder.SoftwareSkuType = skus.Select(s => s.SoftwareSkuTypeID).FirstOrDefault();
            if (entitlementTransactionBuilder.HasSku)
            {
                // Failover messages are filled only when SKUs exist, one per SKU whose license
                // definition has a failover type.
                PopulateSkuLicenseFailoverMessageDetails(entitlementTransactionBuilder, skus);
            }

            entitlementTransactionBuilder.ToCandidateLicenses = GetToLicenseList(purchaseOrderDetailIds);

            if (entitlementTransactionBuilder.ToCandidateLicenses.Any())
            {
                // Recommended is preselected when the grid proposes at least one destination
                // license. Otherwise the screen starts in Selected mode for a manual pick.
                entitlementTransactionBuilder.DestLicenseSelectOptions = EntitlementTransactionBuilderModel.PredefinedDestLicenseSelectOptions.Recommended;
            }
            else
            {
                entitlementTransactionBuilder.DestLicenseSelectOptions = EntitlementTransactionBuilderModel.PredefinedDestLicenseSelectOptions.Selected;
            }

            //get 'from'
            entitlementTransactionBuilder.UpgradingFromCandidateLicenses = GetFromLicenseList(purchaseOrderDetailIds);

            if (entitlementTransactionBuilder.UpgradingFromCandidateLicenses.Any())
            {
                // Source licenses for upgrades follow the same rule: Recommended when any are
                // proposed, else Selected.
                entitlementTransactionBuilder.SourceLicenseSelectOptions = EntitlementTransactionBuilderModel.PredefinedSourceLicenseSelectOptions.Recommended;
            }
            else
            {
                entitlementTransactionBuilder.SourceLicenseSelectOptions = EntitlementTransactionBuilderModel.PredefinedSourceLicenseSelectOptions.Selected;
            }

            // Subscription defaults are filled only when the model itself reports a subscription
            // purchase. Otherwise SubscriptionDates keeps its defaults.
            if (entitlementTransactionBuilder.IsPurchaseSubscription())
            {
                entitlementTransactionBuilder.SubscriptionDates.RecommendedSubscriptionContracts = GetPOProcessingRecommendedContractList(purchaseOrderDetailIds);

                var hasSubscriptionContracts = entitlementTransactionBuilder.SubscriptionDates.RecommendedSubscriptionContracts.Any();

                // Sorting by ExpiryDate and taking the last element picks the purchase with the
                // latest expiry. Of expiries in March and June, the June purchase supplies the
                // dates.
                var subscriptionDates = purchaseOrders.OrderBy(p => p.ExpiryDate).Last();

                // Purchase dates win only when both effective and expiry dates are present.
                // Otherwise matching contracts choose Contract, and with neither the user enters
                // custom dates.
                if (subscriptionDates.EffectiveDateNullable != null && subscriptionDates.ExpiryDateNullable != null)
                {
                    entitlementTransactionBuilder.SubscriptionDates.SubscriptionDatesFrom = SubscriptionDatesFromOption.Purchase;
                }

                else if (hasSubscriptionContracts)
                {
                    entitlementTransactionBuilder.SubscriptionDates.SubscriptionDatesFrom = SubscriptionDatesFromOption.Contract;
                }
                else
                {
                    entitlementTransactionBuilder.SubscriptionDates.SubscriptionDatesFrom = SubscriptionDatesFromOption.Custom;
                }
                // The chosen purchase's dates go into both the editable fields and the purchase
                // reference fields, so the screen can show the purchase values next to any
                // changes.
                entitlementTransactionBuilder.SubscriptionDates.EffectiveDate = subscriptionDates.EffectiveDateNullable;
                entitlementTransactionBuilder.SubscriptionDates.ExpiryDate = subscriptionDates.ExpiryDateNullable;
                entitlementTransactionBuilder.SubscriptionDates.PurchaseEffectiveDate = subscriptionDates.EffectiveDateNullable;
                entitlementTransactionBuilder.SubscriptionDates.PurchaseExpiryDate = subscriptionDates.ExpiryDateNullable;
                // Mirrors the destination-license rule: Recommended when at least one contract was
                // found, otherwise Selected. The contract and read-only dates are cleared so no
                // earlier selection carries over.
                entitlementTransactionBuilder.SubscriptionDates.SubscriptionContractSelectOptions = hasSubscriptionContracts ? SubscriptionContractSelectOption.Recommended : SubscriptionContractSelectOption.Selected;
                entitlementTransactionBuilder.SubscriptionDates.ContractId = null;
                entitlementTransactionBuilder.SubscriptionDates.ReadOnlyEffectiveDate = null;
                entitlementTransactionBuilder.SubscriptionDates.ReadOnlyExpiryDate = null;
                entitlementTransactionBuilder.SubscriptionDates.IncludesMaintenance = purchaseOrder.MaintenanceOrServiceAgreement;
            }

            // The maintenance type comes from the first SKU. It is 0 when there is no SKU or the
            // SKU defines none, and only then is a type derived from the purchase.
            var maintenanceType = skus.Select(s => s.MaintenanceTypeID).FirstOrDefault();

            // Derivation: a standalone maintenance purchase, or one flagged
            // MaintenanceOrServiceAgreement, uses custom dates when it has an expiry date and no
            // maintenance when it does not. Any other purchase copies the process dates.
            if (maintenanceType == 0)
            {
                if (purchaseOrder.PurchaseOrderDetailTypeID == (int)GalveTix.Compliance.Database.API.PurchaseOrderDetailType.MaintenanceStandalone || purchaseOrder.MaintenanceOrServiceAgreement)
                {
                    if (purchaseOrder.ExpiryDateNullable != null)
                    {
                        maintenanceType = (int)GalveTix.Compliance.Database.API.MaintenanceType.UseCustomDates;
                    }
                    else
                    {
                        maintenanceType = (int)GalveTix.Compliance.Database.API.MaintenanceType.NoMaintenance;
                    }
                }
                else
                {
                    maintenanceType = (int)GalveTix.Compliance.Database.API.MaintenanceType.CopyProcessDates;
                }
            }

            entitlementTransactionBuilder.Maintenance.MaintenanceTypeList = maintenanceType;

            // Both dates start as now only as placeholders. The start is always replaced below and
            // the end is always computed from the start or an expiry date.
            DateTime purchaseStartDate = DateTime.Now;
            DateTime purchaseEndDate = DateTime.Now;
            int defaultMaintenanceLengthInMonths = 12;
            int maintenanceDurationsInMonths = 0;

            // Start date precedence: effective date, then invoice date, then the date of the
            // parent purchase order. The last one costs an extra lookup, and that purchase order
            // must exist.
            if (purchaseOrder.EffectiveDateNullable != null)
            {
                purchaseStartDate = purchaseOrder.EffectiveDate;
            }
            else if (purchaseOrder.InvoiceDateNullable != null)
            {
                purchaseStartDate = purchaseOrder.InvoiceDate;
            }
            else
            {
                GalveTix.Compliance.Database.API.PurchaseOrder purchaseOrderDate = DatabaseLayer.PurchaseOrder.GetByID(purchaseOrder.PurchaseOrderID);
                purchaseStartDate = purchaseOrderDate.PurchaseOrderDate;
            }

            if (entitlementTransactionBuilder.HasSku)
            {
                // With a SKU, the maintenance length in months comes from the first SKU's
                // definition. "36" gives start plus 36 months; an empty or non-numeric value fails
                // TryParse and falls back to 12 months.
                SoftwareSkuDetail skuDetail = XmlDefinitionHelper.PrimaryDefinitionToDetail<SoftwareSkuDetail>(skus.Select(s => s.SKUDefinition).FirstOrDefault());
                bool isMaintenanceDurationSet = Int32.TryParse(skuDetail.MaintenanceDuration, out maintenanceDurationsInMonths);

                if (isMaintenanceDurationSet)
                {
                    purchaseEndDate = purchaseStartDate.AddMonths(maintenanceDurationsInMonths);
                }
                else
                {
                    purchaseEndDate = purchaseStartDate.AddMonths(defaultMaintenanceLengthInMonths);
                }
            }
            else
            {
                //Check the Expiry date of the Purchase
                if (purchaseOrder.ExpiryDateNullable != null)
                {
                    purchaseEndDate = purchaseOrder.ExpiryDate;
                }
                else
                {
                    purchaseEndDate = purchaseStartDate.AddMonths(defaultMaintenanceLengthInMonths);
                }
            }

            entitlementTransactionBuilder.Maintenance.ExpiryDate = purchaseEndDate;

            NameIDInfoI18NCollection upgradeTitles = new NameIDInfoI18NCollection();
            List<SoftwareTitleInfoWithReason> upgradeableTitleList = new List<SoftwareTitleInfoWithReason>();
            // For each license the caller passed, the procedure lists titles the license has up-
            // or downgrade rights to, with the license ID as the last argument. The other
            // arguments are positional and fixed by the procedure.
            foreach (var license in softwareLicenses)
            {
                SoftwareTitleInfoWithReasonCollection titlesWithLicenseUpgradeRights = DatabaseLayer.Procedures.ReCalculateSoftwareTitlesByUpDownGradeRights(0, false, null, false, false, null, false, null, false, null, true, true, null, false, null, license.SoftwareLicenseID);
                foreach (var title in titlesWithLicenseUpgradeRights)
                {
                    // Titles are collected once across licenses. Whether two entries count as the
                    // same depends on how the title info type defines equality.
                    if (!upgradeableTitleList.Contains(title))
                    {
                        upgradeableTitleList.Add(title);
                    }
                }
            }

            // The title name serves as both display text and default value. The selector defaults
            // to the first title, or to key 0 with empty text when no license yields any title.
            upgradeableTitleList.ForEach(u => upgradeTitles.Add(new NameIDInfoI18N(u.SoftwareTitleID, u.SoftwareTitleName, u.SoftwareTitleName)));
            if (upgradeTitles.Count() > 0)
                entitlementTransactionBuilder.Maintenance.LicenseVersions = new StringWithKey<int>(upgradeTitles.Select(u => u.ID).First(), upgradeTitles);
            else
                entitlementTransactionBuilder.Maintenance.LicenseVersions = new StringWithKey<int>(0,string.Empty);

            return entitlementTransactionBuilder;
        }


        /// <summary>
        /// Lets information be shown in the UI, about a software sku that can be used to
        /// show information (e.g. that a purchase accepting the sku, may get a different license type eg perpetual to maintenance)
        /// when a software sku is detected for a purchase
        /// </summary>
        /// <param name="model"></param>
        /// <param name="skus"></param>
        private void PopulateSkuLicenseFailoverMessageDetails(EntitlementTransactionBuilderModel model, SoftwareSkuCollection skus)
        {
            // License types are indexed by ID so the failover message can show the default names
            // of both types. A type ID missing from this table makes the indexer throw.
            var licenseTypes = DatabaseLayer.SoftwareLicenseTypeI18N.GetAll().ToDictionary(x => x.SoftwareLicenseTypeID); 
            // One failover evaluator is built per call and reused for every SKU.
            LicenseFailover licenseFailover = new GalveTix.Compliance.Logic.Core.Impl.Licensing.LicenseFailover(new LicenseTypePersistence(DatabaseLayer), DatabaseLayer);

            // The SKU collection comes from distinct IDs in GetEntitlementDetails, so each SKU ID
            // is added to the message map at most once.
            foreach (var sku in skus)
            {
                var skuLicenseDefinition = DatabaseLayer.SoftwareLicenseDefinition.GetByID(sku.SoftwareLicenseDefinitionID);
                if (skuLicenseDefinition != null)
                {
                    var licenseFailoverResult = licenseFailover.GetLicenseFailoverFor(skuLicenseDefinition); 
                    if (licenseFailoverResult.HasFailover)
                    {
                        var skuFailoverModel = new SkuLicenseFailoverMessage();
                        // Both type IDs are read with .Value, so a result reporting HasFailover
                        // must carry both the original and the failover type.
                        skuFailoverModel.Message = string.Format(Resources.AcceptLicenseFromSKU, licenseTypes[licenseFailoverResult.OriginalLicenseTypeId.Value].TypeDefaultValue, licenseTypes[licenseFailoverResult.FailoverLicenseTypeId.Value].TypeDefaultValue);
                        model.skuLicenseFailoverMessages.Add(sku.SoftwareSkuID, skuFailoverModel);
                    }
                }
            }
        }

        /// <summary>
        /// Returns a list of 'from' licenses.
        /// </summary>
        /// <param name="ids"></param>
        /// <returns>A collection of CandidateLicenseListModel objects.</returns>
        public IEnumerable<CandidateLicenseListModel> GetFromLicenseList(int[] ids)
        {
            // The IDs are passed to the grid function as one space-separated string: [3, 8]
            // becomes "3 8". A null array becomes an empty string, giving the function no
            // purchases.
            Session.OverrideTableName<CandidateLicenseListModel>("dbo.Grid_EntitlementTransactionRecommendedUpgradeFrom({0})", ids == null ? string.Empty : string.Join(" ", ids));
            List<CandidateLicenseListModel> recommendedFromLicenses = Session.Query<CandidateLicenseListModel>().ToList();

            return recommendedFromLicenses;
        }

        /// <summary>
        /// Returns a list of 'to' licenses.
        /// </summary>
        /// <param name="ids"></param>
        /// <returns>A collection of CandidateLicenseListModel objects.</returns>
        public IEnumerable<CandidateLicenseListModel> GetToLicenseList(int[] ids)
        {
            // Same space-separated ID format as GetFromLicenseList, but with no null handling, so
            // ids must be non-null.
            Session.OverrideTableName<CandidateLicenseListModel>("dbo.Grid_EntitlementTransactionRecommendedToLicenses({0})", string.Join(" ", ids));
            List<CandidateLicenseListModel> toLicenses = Session.Query<CandidateLicenseListModel>().ToList();
            return toLicenses;
        }

        /// <summary>
        /// Returns a list of recommended contracts mataching pur_ent_transactions
        /// </summary>
        /// <param name="ids"></param>
        /// <returns>A collection of MaintenanceContractModel objects.</returns>
        public IEnumerable<MaintenanceContractModel> GetPOProcessingRecommendedContractList(int[] ids)
        {
            // Contracts come from the grid function for these purchases. The loop below then marks
            // which ones fit a purchase program of the purchases' SKUs.
            Session.OverrideTableName<MaintenanceContractModel>("dbo.Grid_EntitlementTransactionMaintenanceContracts({0})", string.Join(" ", ids));
            var maintenanceContracts = Session.Query<MaintenanceContractModel>().ToList();

            var purchases = DatabaseLayer.Procedures.PurchaseOrderDetailGetMany(ids);
            var skus = DatabaseLayer.Procedures.SoftwareSkuGetAllByManyIDs(purchases.Select(p => p.SoftwareSkuID).Distinct().ToArray());
            // Each SKU's primary definition is parsed into a detail object so its LicenseGroup can
            // be compared with contract program codes.
            var skuDetails = skus.Select(s => XmlDefinitionHelper.PrimaryDefinitionToDetail<SoftwareSkuDetail>(s.SKUDefinition));

            // A contract matches when its program code is non-blank and at least one SKU's
            // LicenseGroup starts with it. Code "AB" matches group "ABC" but not "XAB". A blank
            // code never matches.
            maintenanceContracts.ForEach(c => c.MatchesSkuPurchaseProgram = skuDetails.Where(s => !string.IsNullOrWhiteSpace(c.ContractPurchaseProgramCode) && s.LicenseGroup.StartsWith(c.ContractPurchaseProgramCode)).Count()>0);

            return maintenanceContracts;
        }


        /// <summary>
        /// Returns if processing is completed and out parameters contain licence recommendation and transaction ids.
        /// </summary>
        /// <param name="model">The Entitlement Transaction Builder Model </param>
        /// <param name="entitlementRecommendationIds">List of Entitlement Recommendation ids created during the entitlementTransaction processing</param>
        /// <param name="entitlementTransactionIds">List of Entitlement Transactions created during the entitlementTransaction processing</param>
        /// <param name="softwareLicenseID">The License ID created if new license option has been selected </param>
        /// <returns>boolean</returns>

        public bool ProcessEntitlementTransactions(EntitlementTransactionBuilderModel model, out int[] entitlementRecommendationIds, out int[] entitlementTransactionIds, out int softwareLicenseID)
        {
            bool ret = true;
            // Stays 0 unless the create-new branch at the end produces a license.
            softwareLicenseID = 0;
            List<int> eRIDs = new List<int>();
            EntitlementTransactionCollection updatedTransactions = new EntitlementTransactionCollection();
            // removedTransactions collects the upgrade-from (Other type) transactions and
            // updatedTransactions the main ones. They are saved separately at the end in that
            // order, and both feed the automation engine's alert update.
            EntitlementTransactionCollection removedTransactions = new EntitlementTransactionCollection();
            GalveTix.Compliance.Database.API.EntitlementTransactionOtherCandidateCollection allOtherCOllection = new GalveTix.Compliance.Database.API.EntitlementTransactionOtherCandidateCollection();
            GalveTix.Compliance.Database.API.SoftwareSku sku = null;
            GalveTix.Compliance.Database.API.SoftwareLicenseDefinition skuLicense = null;
            LicenseFailover licenseFailover = new GalveTix.Compliance.Logic.Core.Impl.Licensing.LicenseFailover(new LicenseTypePersistence(DatabaseLayer), DatabaseLayer);

            // The SKU comes from the builder's SKU selector. Key 0 or less means no SKU, which
            // changes the subscription test, the maintenance defaults, the recommendation criteria
            // and whether a license can be created.
            int skuKey = model.SKUs.Key;
            if (skuKey > 0)
            {
                sku = GetSoftwareSkuByID(skuKey);
                if (sku != null)
                {
                    skuLicense = DatabaseLayer.SoftwareLicenseDefinition.GetByID(sku.SoftwareLicenseDefinitionID);
                }
            }

            GalveTix.Compliance.Database.API.Contract contract = null;
            // The maintenance contract is loaded only when one was chosen. The UseContractExpiry
            // case reads its EndDate, so that option needs a contract.
            if (model.ContractId != null)
            {
                contract = DatabaseLayer.Contract.GetByID(model.ContractId.Value);
            }

            GalveTix.Compliance.Database.API.Contract subscriptionContract = null;
            if (model.SubscriptionDates.ContractId != null)
            {
                subscriptionContract = DatabaseLayer.Contract.GetByID(model.SubscriptionDates.ContractId.Value);
            }

            // Only purchases the user may modify are loaded and processed. The output arrays cover
            // only these.
            int[] validPurchaseIDs = GetModifiablePurchases(model.PurchaseOrderDetailIDs);
            var purchaseOrderDetails = DatabaseLayer.Procedures.PurchaseOrderDetailGetMany(validPurchaseIDs);         

            // All transactions of these purchases are loaded once and grouped by purchase. The
            // loop picks the open, accepted and upgrade-from transactions from each group instead
            // of querying per purchase.
            var entitlementTransactions = DatabaseLayer.Procedures.EntitlementTransactionGetManyByPurchaseOrderDetailID(purchaseOrderDetails.CollateIDs(), false).ToLookup(et => et.PurchaseOrderDetailID);
            var linkingPurchases = model.Purchases.ToLookup(p => p.PurchaseOrderDetailID);

            foreach (var purchaseOrderDetail in purchaseOrderDetails)
            {
                //Open transaction of the current purchase that is not an upgrade-from transaction
                var existingTransaction = entitlementTransactions[purchaseOrderDetail.PurchaseOrderDetailID]
                        .Where(et => et.EntitlementTransactionTypeID != (int)EntitlementTransactionType.Other && et.EntitlementRecommendationStateID != (int)EntitlementRecommendationState.Accepted)
                        .FirstOrDefault();

                GalveTix.Compliance.Database.API.EntitlementTransaction newTransaction = null,
                    newTransactionOther = null,
                    existingToTransaction = null,
                    existingFromTransaction = null;
                GalveTix.Compliance.Database.API.EntitlementRecommendation entitlementRecommendation = null;

                int processAction = 0;


                int prchaseAdjustment = 0;
                // The count is taken from the model's IDs, not the modifiable subset. With one
                // purchase the builder's Adjustment applies; otherwise each purchase uses its own
                // row's Adjustment, and 0 if it has no row.
                if (model.PurchaseOrderDetailIDs.Count() == 1)
                {
                    prchaseAdjustment = model.Adjustment;
                }
                else
                {
                    var prchase = linkingPurchases[purchaseOrderDetail.PurchaseOrderDetailID].FirstOrDefault();
                    if (prchase != null)
                    {
                        prchaseAdjustment = prchase.Adjustment;
                    }
                }

                #region Update subscription dates using logic

                // With a SKU, the SKU type decides whether it is a subscription. Without one, the
                // purchase detail type decides.
                bool isSubscriptionSoftwareSKU = (sku != null && sku.SoftwareSkuTypeID == (int)GalveTix.Compliance.Database.API.SoftwareSkuType.Subscription)
                || (sku == null && purchaseOrderDetail.PurchaseOrderDetailTypeID == (int)GalveTix.Compliance.Database.API.PurchaseOrderDetailType.Subscription);

                if (isSubscriptionSoftwareSKU)
                {
                    // Custom writes the user's dates. Contract copies the contract's start and end
                    // dates and links the contract. Purchase, or Contract with no contract loaded,
                    // leaves the stored dates unchanged.
                    if (model.SubscriptionDates.SubscriptionDatesFrom == SubscriptionDatesFromOption.Custom)
                    {
                        purchaseOrderDetail.EffectiveDateNullable = model.SubscriptionDates.EffectiveDate;
                        purchaseOrderDetail.ExpiryDateNullable = model.SubscriptionDates.ExpiryDate;
                    }
                    else if (model.SubscriptionDates.SubscriptionDatesFrom == SubscriptionDatesFromOption.Contract && subscriptionContract != null)
                    {
                        purchaseOrderDetail.EffectiveDateNullable = subscriptionContract.StartDateNullable;
                        purchaseOrderDetail.ExpiryDateNullable = subscriptionContract.EndDateNullable;
                        purchaseOrderDetail.ContractID = subscriptionContract.ContractID;
                    }

                    // For subscriptions the purchase's maintenance flag is overwritten with the
                    // user's choice. It is saved with the purchase details at the end.
                    purchaseOrderDetail.MaintenanceOrServiceAgreement = model.SubscriptionDates.IncludesMaintenance;
                }
                #endregion

                //Accepted transaction of the current purchase to the selected 'to' license
                existingToTransaction = entitlementTransactions[purchaseOrderDetail.PurchaseOrderDetailID]
                    .FirstOrDefault(et => et.SoftwareLicenseIDNullable == model.LicensesToId
                        && et.EntitlementTransactionTypeID != (int)EntitlementTransactionType.Other
                        && et.EntitlementRecommendationStateID == (int)EntitlementRecommendationState.Accepted);

                //If LicensesFromId exists, we are upgrading
                if (model.LicensesFromId != null && model.LicensesFromId > 0)
                {
                    // An earlier accepted upgrade-from transaction counts only if it belongs to
                    // the same recommendation as the accepted to-transaction and points at the
                    // chosen from-license.
                    existingFromTransaction = entitlementTransactions[purchaseOrderDetail.PurchaseOrderDetailID].Where(et => et.EntitlementTransactionTypeID == (int)EntitlementTransactionType.Other && (existingToTransaction != null && et.EntitlementRecommendationID == existingToTransaction.EntitlementRecommendationID)
                        && et.SoftwareLicenseID == model.LicensesFromId)
                        .FirstOrDefault();

                    // An open Other transaction of the purchase is reused; otherwise a new one is
                    // created. Each purchase ends up with at most one open upgrade-from
                    // transaction from this path.
                    var cartransaction = entitlementTransactions[purchaseOrderDetail.PurchaseOrderDetailID].Where(et => et.EntitlementTransactionTypeID == (int)EntitlementTransactionType.Other && et.EntitlementRecommendationStateID != (int)EntitlementRecommendationState.Accepted).FirstOrDefault();
                    if (cartransaction == null)
                    {
                        //No open 'from' transaction was found so create a new one
                        newTransactionOther = new GalveTix.Compliance.Database.API.EntitlementTransaction();
                    }
                    else
                    {
                        newTransactionOther = cartransaction;
                    }

                    newTransactionOther.PurchaseOrderDetailID = purchaseOrderDetail.PurchaseOrderDetailID;
                    newTransactionOther.EntitlementTransactionTypeID = (int)EntitlementTransactionType.Other;
                    newTransactionOther.EntitlementRecommendationStateID = (int)EntitlementRecommendationState.Recommended;
                    // The from-side gets the negative of the purchase adjustment, so an upgrade of
                    // 5 takes 5 from the source license and gives 5 to the destination.
                    newTransactionOther.Adjustment = -prchaseAdjustment;
                    newTransactionOther.OtherCandidates = false;
                    newTransactionOther.SoftwareLicenseID = model.LicensesFromId.GetValueOrDefault();

                    //if the from license is not on an existing transaction, we need to null the existing transaction
                    if (existingFromTransaction == null)
                    {
                        existingToTransaction = null;
                    }

                    if (newTransactionOther.SoftwareLicenseID != model.LicensesFromId.GetValueOrDefault())
                    {
                        //add the other candidate
                        var otherCandidates = ((ILicensingTables)DatabaseLayer).EntitlementTransactionOtherCandidate.GetAllByEntitlementTransactionID(newTransactionOther.EntitlementTransactionID);

                        if (otherCandidates.Count() > 0)
                        {
                            var otherCandidate = otherCandidates.Where(c => c.SoftwareLicenseID == model.LicensesFromId.GetValueOrDefault()).FirstOrDefault();
                            if (otherCandidate != null)
                            {
                                //we can remove here, but need to add back if the transaction is marked as an add new purchase
                                GalveTix.Compliance.Database.API.EntitlementTransaction oldTransaction = new GalveTix.Compliance.Database.API.EntitlementTransaction(newTransactionOther);
                                //set from from other candidate
                                newTransactionOther.SoftwareLicenseID = otherCandidate.SoftwareLicenseID;
                                newTransactionOther.LicenseNameMatched = otherCandidate.LicenseNameMatched;
                                newTransactionOther.PrimaryApplicationMatched = otherCandidate.PrimaryApplicationMatched;
                                newTransactionOther.AnyApplicationMatched = otherCandidate.AnyApplicationMatched;
                                newTransactionOther.MaintenanceSettingsMatched = otherCandidate.MaintenanceSettingsMatched;
                                newTransactionOther.EnterpriseGroupMatched = otherCandidate.EnterpriseGroupMatched;
                                newTransactionOther.NumberOfVersionsDifferent = otherCandidate.NumberOfVersionsDifferent;

                                //and add add to existing to
                                allOtherCOllection.Add(CreateOtherCandidate(otherCandidate, oldTransaction, true));

                            }
                            else if (newTransactionOther.SoftwareLicenseIDNullable != null)
                            {
                                //Had done nothing so add this candidate
                                otherCandidate = new GalveTix.Compliance.Database.API.EntitlementTransactionOtherCandidate();
                                allOtherCOllection.Add(CreateOtherCandidate(otherCandidate, newTransactionOther, true));

                                newTransactionOther.LicenseNameMatched = false;
                                newTransactionOther.PrimaryApplicationMatched = false;
                                newTransactionOther.AnyApplicationMatched = false;
                                newTransactionOther.MaintenanceSettingsMatched = false;
                                newTransactionOther.EnterpriseGroupMatched = false;
                                newTransactionOther.NumberOfVersionsDifferent = 0;
                            }
                        }
                        else if (newTransactionOther.SoftwareLicenseIDNullable != null)
                        {
                            //Had done nothing so add this candidate
                            var otherCandidate = new GalveTix.Compliance.Database.API.EntitlementTransactionOtherCandidate();
                            allOtherCOllection.Add(CreateOtherCandidate(otherCandidate, newTransactionOther, true));

                            newTransactionOther.LicenseNameMatched = false;
                            newTransactionOther.PrimaryApplicationMatched = false;
                            newTransactionOther.AnyApplicationMatched = false;
                            newTransactionOther.MaintenanceSettingsMatched = false;
                            newTransactionOther.EnterpriseGroupMatched = false;
                            newTransactionOther.NumberOfVersionsDifferent = 0;
                        }
                    }

                    // Whatever the candidate handling did, the transaction ends up pointing at the
                    // chosen from-license.
                    newTransactionOther.SoftwareLicenseID = model.LicensesFromId.GetValueOrDefault();
                }

                #region MaintenanceDefinition

                // Starts empty. Only the branches below that set a type or dates fill it. The
                // finished definition is both a recommendation lookup criterion and the value
                // stored on a new recommendation.
                GalveTix.Compliance.Logic.Core.API.MaintenanceDefinition maintenanceDefinition = new GalveTix.Compliance.Logic.Core.API.MaintenanceDefinition();

                bool isMaintenanceStandaloneSKUType = purchaseOrderDetail.PurchaseOrderDetailTypeID == (int)GalveTix.Compliance.Database.API.PurchaseOrderDetailType.MaintenanceStandalone;
                bool isMaintenanceSKUType = sku != null && sku.SoftwareSkuTypeID == (int)GalveTix.Compliance.Database.API.SoftwareSkuType.MaintenanceOrServiceAgreement;

                // Process action codes are chosen from the subscription flag, the maintenance
                // option, whether an upgrade-from transaction exists, and the purchase or SKU
                // type. A subscription with maintenance gets 44 with custom dates spanning the
                // purchase's effective and expiry dates; without maintenance it gets 42.
                if (isSubscriptionSoftwareSKU)
                {
                    if (model.SubscriptionDates.IncludesMaintenance)
                    {
                        maintenanceDefinition.MaintenanceTypeID = (int)GalveTix.Compliance.Database.API.MaintenanceType.UseCustomDates;
                        maintenanceDefinition.MaintenanceStartDate = purchaseOrderDetail.EffectiveDate;
                        maintenanceDefinition.MaintenanceEndDate = purchaseOrderDetail.ExpiryDate;
                        processAction = 44;
                    }
                    else
                    {
                        processAction = 42;
                    }
                }
                else
                {
                    // For non-subscriptions each maintenance option has three codes: one when
                    // upgrading (51, 52, 53), one for standalone maintenance purchases (54, 55,
                    // 56), and one otherwise (43, 44, 45).
                    switch (model.Maintenance.MaintenanceTypeList)
                    {
                        case (int)GalveTix.Compliance.Database.API.MaintenanceType.UseContractExpiry:
                            maintenanceDefinition.MaintenanceTypeID = (int)GalveTix.Compliance.Database.API.MaintenanceType.UseContractExpiry;
                            // This case dereferences contract, so UseContractExpiry requires
                            // ContractId to be set on the model.
                            maintenanceDefinition.MaintenanceEndDate = contract.EndDate;
                            if (newTransactionOther != null)
                            {
                                processAction = 51;
                            }
                            else
                            {
                                processAction = isMaintenanceStandaloneSKUType ? 54 : 43;
                            }
                            break;
                        case (int)GalveTix.Compliance.Database.API.MaintenanceType.UseCustomDates:
                            maintenanceDefinition.MaintenanceTypeID = (int)GalveTix.Compliance.Database.API.MaintenanceType.UseCustomDates;
                            maintenanceDefinition.MaintenanceStartDate = purchaseOrderDetail.EffectiveDate;
                            // Custom maintenance starts at the purchase's effective date and ends
                            // at the expiry chosen in the builder. GetEntitlementDetails defaults
                            // that expiry to the start plus the SKU duration or 12 months.
                            maintenanceDefinition.MaintenanceEndDate = model.Maintenance.ExpiryDate;
                            if (newTransactionOther != null)
                            {
                                processAction = 52;
                            }
                            else
                            {
                                processAction = isMaintenanceStandaloneSKUType ? 55 : 44;
                            }
                            break;
                        case (int)GalveTix.Compliance.Database.API.MaintenanceType.NoMaintenance:
                            maintenanceDefinition.MaintenanceTypeID = (int)GalveTix.Compliance.Database.API.MaintenanceType.NoMaintenance;
                            if (newTransactionOther != null)
                            {
                                processAction = 53;
                            }
                            else
                            {
                                processAction = isMaintenanceStandaloneSKUType ? 56 : 45;
                            }
                            break;
                        default:
                            // For any other option value, a maintenance SKU, or a standalone
                            // maintenance purchase without a SKU, gets 55 when the purchase has an
                            // expiry date and 56 when it does not. Other purchases get 50 when
                            // upgrading and 42 otherwise.
                            if ((sku != null && isMaintenanceSKUType) || (sku == null && isMaintenanceStandaloneSKUType))
                            {
                                if (purchaseOrderDetail.ExpiryDateNullable != null)
                                {
                                    processAction = 55;
                                }
                                else
                                {
                                    processAction = 56;
                                }
                            }
                            else
                            {
                                if (newTransactionOther != null)
                                {
                                    processAction = 50;
                                }
                                else
                                {
                                    processAction = 42;
                                }
                            }
                            break;
                    }
                }
                #endregion

                if (existingTransaction == null)
                {
                    newTransaction = new GalveTix.Compliance.Database.API.EntitlementTransaction();
                }
                else
                {
                    newTransaction = existingTransaction;
                }

                newTransaction.PurchaseOrderDetailID = purchaseOrderDetail.PurchaseOrderDetailID;
                // Whether reused or new, the main transaction is reset to Recommended with no
                // other candidates. Its adjustment comes from the single or per-purchase rule
                // above.
                newTransaction.EntitlementRecommendationStateID = (int)EntitlementRecommendationState.Recommended;
                newTransaction.OtherCandidates = false;
                newTransaction.Adjustment = prchaseAdjustment;

                var transactionType = EntitlementTransactionType.Recommended;

                // Codes 54, 55 and 56 mark the transaction as a subscription create-new type.
                // Every other code keeps the plain Recommended type.
                switch (processAction)
                {
                    case 54:
                    case 55:
                    case 56:
                        transactionType = EntitlementTransactionType.RecommendedSubscriptionCreateNew;
                        break;
                }

                newTransaction.EntitlementTransactionTypeID = (int)transactionType;

                // When a destination license is chosen and differs from the transaction's current
                // one, the previous license is kept as an other candidate. If the target was
                // already a candidate, its match data is swapped onto the transaction.
                if (model.LicensesToId != null && model.LicensesToId > 0)
                {
                    if (newTransaction.SoftwareLicenseID != model.LicensesToId)
                    {
                        var otherCandidates = ((ILicensingTables)DatabaseLayer).EntitlementTransactionOtherCandidate.GetAllByEntitlementTransactionID(newTransaction.EntitlementTransactionID);

                        if (otherCandidates.Count() > 0)
                        {
                            var otherCandidate = otherCandidates.Where(c => c.SoftwareLicenseID == model.LicensesToId).FirstOrDefault();
                            if (otherCandidate != null)
                            {
                                //we can remove here, but need to add back if the transaction is marked as an add new purchase
                                GalveTix.Compliance.Database.API.EntitlementTransaction oldTransaction = new GalveTix.Compliance.Database.API.EntitlementTransaction(newTransaction);
                                newTransaction.SoftwareLicenseID = otherCandidate.SoftwareLicenseID;
                                newTransaction.LicenseNameMatched = otherCandidate.LicenseNameMatched;
                                newTransaction.PrimaryApplicationMatched = otherCandidate.PrimaryApplicationMatched;
                                newTransaction.AnyApplicationMatched = otherCandidate.AnyApplicationMatched;
                                newTransaction.MaintenanceSettingsMatched = otherCandidate.MaintenanceSettingsMatched;
                                newTransaction.EnterpriseGroupMatched = otherCandidate.EnterpriseGroupMatched;
                                newTransaction.NumberOfVersionsDifferent = otherCandidate.NumberOfVersionsDifferent;
                                allOtherCOllection.Add(CreateOtherCandidate(otherCandidate, oldTransaction, false));
                            }
                            else
                            {
                                //Had done nothing so add this candidate
                                otherCandidate = new GalveTix.Compliance.Database.API.EntitlementTransactionOtherCandidate();
                                // The target license was not among the candidates. The current
                                // license is recorded as a candidate and the match fields are
                                // cleared, since they described the old license, not the chosen
                                // one.
                                allOtherCOllection.Add(CreateOtherCandidate(otherCandidate, newTransaction, false));

                                newTransaction.LicenseNameMatched = false;
                                newTransaction.PrimaryApplicationMatched = false;
                                newTransaction.AnyApplicationMatched = false;
                                newTransaction.MaintenanceSettingsMatched = false;
                                newTransaction.EnterpriseGroupMatched = false;
                                newTransaction.NumberOfVersionsDifferent = 0;
                            }
                        }
                        else if (newTransaction.SoftwareLicenseIDNullable != null)
                        {
                            //Had done nothing so add this candidate
                            var otherCandidate = new GalveTix.Compliance.Database.API.EntitlementTransactionOtherCandidate();
                            allOtherCOllection.Add(CreateOtherCandidate(otherCandidate, newTransaction, false));

                            newTransaction.LicenseNameMatched = false;
                            newTransaction.PrimaryApplicationMatched = false;
                            newTransaction.AnyApplicationMatched = false;
                            newTransaction.MaintenanceSettingsMatched = false;
                            newTransaction.EnterpriseGroupMatched = false;
                            newTransaction.NumberOfVersionsDifferent = 0;
                        }
                    }

                    newTransaction.SoftwareLicenseID = model.LicensesToId.GetValueOrDefault();

                }
                else if (newTransaction.SoftwareLicenseIDNullable != null)
                {
                    var otherCandidate = new GalveTix.Compliance.Database.API.EntitlementTransactionOtherCandidate();
                    allOtherCOllection.Add(CreateOtherCandidate(otherCandidate, newTransaction, false));
                    newTransaction.SoftwareLicenseIDNullable = null;
                    newTransaction.LicenseNameMatched = false;
                    newTransaction.PrimaryApplicationMatched = false;
                    newTransaction.AnyApplicationMatched = false;
                    newTransaction.MaintenanceSettingsMatched = false;
                    newTransaction.EnterpriseGroupMatched = false;
                    newTransaction.NumberOfVersionsDifferent = 0;
                }


                int? skuLicenseDefinitionId = sku != null ? new int?(sku.SoftwareLicenseDefinitionID) : null;
                int? softwareLicenseIDNullable = model.LicensesToId;
                int? fromSoftwareLicenseID = model.LicensesFromId;
                int? contractNullable = contract != null ? new int?(contract.ContractID) : null;
                // Purchases with the same SKU definition, destination license, contract, process
                // action and maintenance definition can share one recommendation. An upgrade
                // always gets a new one.
                entitlementRecommendation = FindOrCreateRecommendationMatchingCriteria(skuLicenseDefinitionId, softwareLicenseIDNullable, fromSoftwareLicenseID, contractNullable, processAction, maintenanceDefinition);

                // One ID is added per processed purchase, so the array may repeat an ID when
                // purchases share a recommendation.
                eRIDs.Add(entitlementRecommendation.EntitlementRecommendationID);

                if (newTransactionOther != null)
                {
                    newTransactionOther.EntitlementRecommendationID = entitlementRecommendation.EntitlementRecommendationID;
                    removedTransactions.Add(newTransactionOther);
                }

                if (newTransaction != null)
                {
                    newTransaction.EntitlementRecommendationID = entitlementRecommendation.EntitlementRecommendationID;
                    // New main transactions are saved right away so they have an ID for the output
                    // array built after the loop. Reused ones are saved with the rest.
                    if (newTransaction.EntitlementTransactionID == 0)
                    {
                        this.DatabaseLayer.EntitlementTransaction.Save(newTransaction);
                    }
                    updatedTransactions.Add(newTransaction);
                }

            }

            entitlementRecommendationIds = eRIDs.ToArray();
            entitlementTransactionIds = (from p in updatedTransactions select p.EntitlementTransactionID).ToArray();

            // Everything is written after the loop: upgrade-from transactions, main transactions,
            // candidate rows, then the purchase details carrying any changed subscription dates
            // and maintenance flag.
            DatabaseLayer.EntitlementTransaction.SaveAll(removedTransactions);
            DatabaseLayer.EntitlementTransaction.SaveAll(updatedTransactions);
            DatabaseLayer.EntitlementTransactionOtherCandidate.SaveAll(allOtherCOllection);
            DatabaseLayer.PurchaseOrderDetail.SaveAll(purchaseOrderDetails);


            // Unless the user chose to create a new destination license, the automation engine
            // runs on every processed purchase. If it accepts none while transactions were
            // changed, alerts for those transactions are updated directly.
            if (model.DestLicenseSelectOptions != EntitlementTransactionBuilderModel.PredefinedDestLicenseSelectOptions.CreateNew)
            {
                GalveTix.Compliance.Database.API.EntitlementTransactionResultSummary summary = null;
                var automationEngine = new AutomationEngine(DatabaseLayer, false);
                summary = automationEngine.ExecuteManual(purchaseOrderDetails.Select(p => p.PurchaseOrderDetailID).ToArray());
                if (summary.SuccessCount == 0 && (removedTransactions.Count > 0 || updatedTransactions.Count > 0))
                {
                    automationEngine.UpdateAlertsRelatedTo(removedTransactions.Concat(updatedTransactions).ToList());
                }
            }
            else if (model.SKUs.Key != 0)
            {
                ILicenseCreationService ls = new LicenseCreationService(DatabaseLayer);
                LicenseCreation lc = new LicenseCreation();

                // Name, publisher, type and template are filled only when both the SKU and its
                // license definition were loaded. Otherwise LicenseCreation is passed on with its
                // defaults.
                if (sku != null && skuLicense != null)
                {
                    XmlDocument xd = XmlDefinitionHelper.CreateFromEncrypted(skuLicense.LicenseDefinition);
                    LicenseFailoverResult licenseFailoverInfo = licenseFailover.GetLicenseFailoverFor(skuLicense);
                    
                    lc.LicenseName = xd.DocumentElement.FirstChild.Attributes["name"].Value.Trim();
                    lc.Publisher = xd.DocumentElement.FirstChild.Attributes["publisher"].Value.Trim();
                    // The failover type replaces the definition's own type when the evaluator
                    // reports one, matching the message GetEntitlementDetails showed for this SKU.
                    lc.LicenseTypeID = licenseFailoverInfo.HasFailover ? licenseFailoverInfo.FailoverLicenseTypeId : licenseFailoverInfo.OriginalLicenseTypeId;
                    lc.LicenseTemplate = new LicenseTemplate(null, sku.SoftwareLicenseDefinitionID);
                }

                var sl = ls.CreateLicense(lc);

                // Relinking and the output license ID happen only when creation returned a stored
                // license with a positive ID. Otherwise softwareLicenseID stays 0.
                if (sl != null && sl.SoftwareLicenseID > 0)
                {
                    UpdateLicenseForProcessedPurchases(sl.SoftwareLicenseID, entitlementRecommendationIds, entitlementTransactionIds);
                    softwareLicenseID = sl.SoftwareLicenseID;                    
                }
            }

            return ret;
        }


        /// <summary>
        /// Returns a reusable Recommended-state recommendation or creates and stores one. Reuse is
        /// only attempted when there is no from-license, so every upgrade gets a new
        /// recommendation.
        /// </summary>
        private GalveTix.Compliance.Database.API.EntitlementRecommendation FindOrCreateRecommendationMatchingCriteria(int? softwareLicenseDefinitionID, int? licenseToID, int? licenseFromID, int? contractID, int processActionID, GalveTix.Compliance.Logic.Core.API.MaintenanceDefinition maintenanceDefinition)
        {
            GalveTix.Compliance.Database.API.EntitlementRecommendation entitlementRecommendation = null;

            if (licenseFromID == null)
            {
                // A candidate must match either the destination license or the SKU definition,
                // plus the process action. The contract must match in both contract columns, where
                // null matches null, and the state must be Recommended. These conditions run in
                // the database.
                var recommendationsMatchingCriteria = DatabaseLayer.Session.Query<GalveTix.Compliance.Database.API.EntitlementRecommendation>().Where(rec => ((licenseToID != null && rec.SoftwareLicenseIDNullable == licenseToID || softwareLicenseDefinitionID != null && rec.SoftwareLicenseDefinitionID == softwareLicenseDefinitionID) &&
                    rec.ProcessActionID == processActionID &&
                    (contractID != null && rec.ContractIDNullable == contractID || contractID == null && rec.ContractIDNullable == null) &&
                    (contractID != null && rec.MaintenanceContractIDNullable == contractID || contractID == null && rec.MaintenanceContractIDNullable == null) &&
                    rec.EntitlementRecommendationStateID == (int)EntitlementRecommendationState.Recommended)).ToList();

                // Maintenance definitions are stored encrypted, so they are decrypted and compared
                // in memory after the query. The first equal definition wins.
                entitlementRecommendation = recommendationsMatchingCriteria.FirstOrDefault(rec => GalveTix.Compliance.Logic.Core.API.MaintenanceDefinition.CreateFromEncrypted(rec.MaintenanceDefinition).Equals(maintenanceDefinition));
            }

            if (entitlementRecommendation == null)
            {
                entitlementRecommendation = new GalveTix.Compliance.Database.API.EntitlementRecommendation();
                entitlementRecommendation.SoftwareLicenseIDNullable = licenseToID;
                entitlementRecommendation.SoftwareLicenseDefinitionIDNullable = softwareLicenseDefinitionID;
                entitlementRecommendation.ProcessActionID = processActionID;
                // A new recommendation stores the encrypted maintenance definition and puts the
                // same contract ID in both contract columns, matching what the lookup above
                // compares.
                entitlementRecommendation.MaintenanceDefinition = maintenanceDefinition.CreateEncrypted();
                entitlementRecommendation.EntitlementRecommendationStateID = (int)EntitlementRecommendationState.Recommended;
                entitlementRecommendation.ContractIDNullable = contractID;
                entitlementRecommendation.MaintenanceContractIDNullable = contractID;

                // Save returns the new key, which is written back so callers can link transactions
                // to the new row right away.
                entitlementRecommendation.EntitlementRecommendationID = DatabaseLayer.EntitlementRecommendation.Save(entitlementRecommendation);
            }

            return entitlementRecommendation;
        }

        /// <summary>
        /// Updates LicenseId on EntitlementRecomendations and EntitlementTransactions.
        /// </summary>
        /// <param name="licenseID">The licenseID being saved</param>
        /// <param name="entitlementRecommendationIds">List of entitlement recommendation ids</param>
        /// <param name="entitlementTransactionIds">List of entitlement transaction ids</param>

        public void UpdateLicenseForProcessedPurchases(int licenseID, int[] entitlementRecommendationIds, int[] entitlementTransactionIds)
        {
            // Only recommendations in the given list that do not already point at this license are
            // loaded and updated. Re-running with the same license writes nothing for them.
            if (entitlementRecommendationIds != null && entitlementRecommendationIds.Count() > 0)
            {
                var entitlementRecommendations = this.DatabaseLayer.Session.Query<GalveTix.Compliance.Database.API.EntitlementRecommendation>()
                    .Where(er => (er.SoftwareLicenseIDNullable == null || er.SoftwareLicenseIDNullable != licenseID) && entitlementRecommendationIds.Contains<int>(er.EntitlementRecommendationID)).ToList();

                if (entitlementRecommendations.Count > 0)
                {
                    foreach (var rec in entitlementRecommendations)
                    {
                        rec.SoftwareLicenseID = licenseID;
                    }

                    DatabaseLayer.EntitlementRecommendation.SaveAll(new GalveTix.Compliance.Database.API.EntitlementRecommendationCollection(entitlementRecommendations));
                }
            }

            // Every listed transaction is set to the license regardless of its current value. The
            // automation engine then runs on their purchases. Example: transactions on purchases
            // 20, 20 and 21 pass [20, 20, 21] to ExecuteManual.
            if (entitlementTransactionIds != null && entitlementTransactionIds.Count() > 0)
            {
                var entitlementTransactions = DatabaseLayer.Procedures.EntitlementTransactionGetAllByManyIDs(entitlementTransactionIds);

                if (entitlementTransactions.Count > 0)
                {
                    foreach (var transaction in entitlementTransactions)
                    {
                        transaction.SoftwareLicenseID = licenseID;
                    }

                    DatabaseLayer.EntitlementTransaction.SaveAll(entitlementTransactions);

                    var automationEngine = new AutomationEngine(DatabaseLayer, false);
                    automationEngine.ExecuteManual(entitlementTransactions.Select(t => t.PurchaseOrderDetailID).ToArray());
                }
            }
        }

        /// <summary>
        /// Recalculates entitlement recommendations for the specified purchases.
        /// </summary>
        /// <param name="purchaseOrderDetailIds">A collection of PurchaseOrderDetail ids</param>
        public EntitlementTransactionRecalculationSummary RecalculatePurchaseRecommendations(IEnumerable<int> purchaseOrderDetailIds)
        {
            // Runs the processing engine's recalculation immediately, and only for purchases the
            // user may modify. The engine's summary is returned unchanged.
            int[] validPurchases = this.GetModifiablePurchases(purchaseOrderDetailIds);

            var entitlementProcessingEngine = new EntitlementProcessingEngine(this.DatabaseLayer, false);
            var results = entitlementProcessingEngine.Recalculate(validPurchases);

            return results;
        }

        /// <summary>
        /// Recalculates entitlement recommendations for the specified purchases which have been deferred to run at a scheduled time.
        /// </summary>
        /// <param name="ids">A collection of PurchaseOrderDetail ids</param>
        public void RecalculateScheduledPurchases(IEnumerable<int> ids)
        {
            int[] validPurchases = this.GetModifiablePurchases(ids);

            // Delete recommendations, recommended transactions, other-candidate transactions and candidate rows for these purchases. 
            // This needs to happen so that the later processing job picks up any license changes that have happened between now and the 
            // scheduled job run. We do it now, so that subsequent changes in results are immediately visible in the UI.
            this.DeleteEntitlementRecommendations(validPurchases);

            // Set setting 'RecommendationsRecalculationDeadlineTime' to the current time in utc which triggers the scheduler to run a recommendations
            // recalculation job.
            var setting = DatabaseLayer.Administration.ComplianceTenantSetting.GetBySettingNameID((int)GalveTix.Compliance.Database.API.TenantSetting.RecommendationsRecalculationDeadlineTime);
            // The current UTC time is stored as text with millisecond precision. Any non-blank
            // value is what HasPendingRecommendationsRecalculation reads as a pending
            // recalculation.
            setting.SettingValue = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss.fff");
            DatabaseLayer.Administration.ComplianceTenantSetting.Save(setting);

        }

        /// <summary>
        /// Recalculates entitlement recommendations for the specified purchases which have been put into 'pending' state.
        /// </summary>
        /// <param name="ids">A collection of PurchaseOrderDetail ids</param>
        public Guid RecalculateASAPPurchases(IEnumerable<int> ids)
        {
            // Same permission filtering and cleanup as the scheduled path, but a batch process is
            // queued instead of stamping the tenant setting.
            int[] validPurchases = this.GetModifiablePurchases(ids);

            // Delete recommendations, recommended transactions, other-candidate transactions and candidate rows for these purchases. 
            // This needs to happen so that the later processing job picks up any license changes that have happened between now and the 
            // ASAP job run. We do it now, so that subsequent changes in results are immediately visible in the UI.
            this.DeleteEntitlementRecommendations(validPurchases);

            // The returned Guid comes from the batch service and lets the caller refer to the
            // queued recalculation.
            return m_batchProcessService.Create(BatchProcessExecutionType.EntitlementRecommendationsRecalculation, null, null);
        }


        /// <summary>
        /// Retrieves the details of the SKU matching a given term.
        /// </summary>
        /// <param name="sku">Existing SKU term</param>
        /// <returns>SKU detail model that exists in database</returns>
        public PurchaseSKUDetailsModel GetSKUDetails(string sku)
        {
            // Starts as row 1 with NoSKU, which is returned as-is for a null or empty SKU.
            PurchaseSKUDetailsModel purchaseSKUDetailsModel = new PurchaseSKUDetailsModel { RowID = 1, SKUStatus = SkuStatus.NoSKU };

            if (string.IsNullOrEmpty(sku))
            {
                return purchaseSKUDetailsModel;
            }

            var skus = CreateLegacyLogic().FindSKUs(sku);
            // The lookup is given the SKU as entered, and only the processed-purchase comparison
            // trims it. A processed purchase must store the SKU exactly as trimmed to count.
            var processed = GetProcessedPurchases().Any(po => sku.Trim().Equals(po.SKU));

            // Status matrix: not found and unprocessed gives NoSKU; not found but processed gives
            // LicensesProcessed; found gives ExistingSKU, or LicensesProcessedExistingSKU if
            // processed.
            purchaseSKUDetailsModel.SKUStatus = processed ? SkuStatus.LicensesProcessed : SkuStatus.NoSKU;

            if (skus == null || !skus.Any())
            {
                return purchaseSKUDetailsModel;
            }

            purchaseSKUDetailsModel.SKUStatus = processed ? SkuStatus.LicensesProcessedExistingSKU : SkuStatus.ExistingSKU;

            var skuDetailMappings = GetSkuDetailMappingDictionary(purchaseSKUDetailsModel);

            // Only the first matching SKU is used. Each property with a known name runs its setter
            // on the model, and properties not in the map are ignored.
            foreach (var item in skus[0].PropertyValuePair)
            {
                //If the key exists in the dictionary, then invoke it with the value
                if (skuDetailMappings.ContainsKey(item.Property))
                {
                    skuDetailMappings[item.Property](item.Value);
                }
            }

            // An empty publisher sets ID 0. A named publisher takes the ID of the first publisher
            // with that exact name and leaves the ID unchanged when none matches.
            if (string.IsNullOrEmpty(purchaseSKUDetailsModel.SKUPublisher))
                purchaseSKUDetailsModel.SKUPublisherID = 0;
            else
            {
                var publisher = Session.Query<PublisherListModel>().Where(a => a.Name == purchaseSKUDetailsModel.SKUPublisher).FirstOrDefault();
                if (publisher != null)
                    purchaseSKUDetailsModel.SKUPublisherID = publisher.PublisherID;
            }

            if (string.IsNullOrEmpty(purchaseSKUDetailsModel.PurchaseProgramPool))
                purchaseSKUDetailsModel.MsSelectPoolId = 0;
            else
            {
                var msselectPool = this.DatabaseLayer.Procedures.MSSelectPoolGetAllI18N();

                // Pool names are matched case-insensitively by lowercasing both sides. As with the
                // publisher, an unmatched name leaves MsSelectPoolId unchanged.
                var pool = msselectPool.Where(p => p.DefaultValue.ToLower() == purchaseSKUDetailsModel.PurchaseProgramPool.ToLower()).FirstOrDefault();

                if (pool != null)
                    purchaseSKUDetailsModel.MsSelectPoolId = pool.MSSelectPoolID;
            }

            // The SKU type is mapped to a purchase detail type, and the maintenance type and
            // localized license type are copied from the same first SKU.
            purchaseSKUDetailsModel.PurchaseTypeID = GetPurchaseOrderDetailTypeId(skus[0].SoftwareSkuTypeID);
            purchaseSKUDetailsModel.MaintainenceTypeId = skus[0].MaintenanceTypeID;
            purchaseSKUDetailsModel.LicenseType = skus[0].LicenseTypeI18N;

            return purchaseSKUDetailsModel;
        }

        /// <summary>
        /// Maps a SKU type to the matching purchase detail type. Any type not listed, including 0,
        /// maps to PermanentLicense.
        /// </summary>
        private int GetPurchaseOrderDetailTypeId(int softwareSkuTypeId)
        {
            switch (softwareSkuTypeId)
            {
                // IT was easier matching the wrongly names enums instead of writing up my own mapping table
                case (int)SoftwareSkuType.Install:
                    return (int)PurchaseOrderDetailType.Installation;
                case (int)SoftwareSkuType.Upgrade:
                    return (int)PurchaseOrderDetailType.Upgrade;
                case (int)SoftwareSkuType.Media:
                    return (int)PurchaseOrderDetailType.Media;
                case (int)SoftwareSkuType.MaintenanceOrServiceAgreement:
                    return (int)PurchaseOrderDetailType.MaintenanceStandalone;
                case (int)SoftwareSkuType.Subscription:
                    return (int)PurchaseOrderDetailType.Subscription;
            }
            return (int)PurchaseOrderDetailType.PermanentLicense;
        }

        /// <summary>
        /// Setters keyed by the localized property names, so SKU property names must match these
        /// resource strings to be picked up. LicenseCount maps empty to 0 and throws on other
        /// non-numeric text.
        /// </summary>
        private static Dictionary<string, Action<string>> GetSkuDetailMappingDictionary(PurchaseSKUDetailsModel purchaseSKUDetailsModel)
        {
            return new Dictionary<string, Action<string>>
                                        {
                                            {PartialsResource.SoftwareSkuDetail_SKU, value => purchaseSKUDetailsModel.SKU = value},
                                            {PartialsResource.SoftwareSkuDetail_Description, value => purchaseSKUDetailsModel.Description = value},
                                            {PartialsResource.SoftwareSkuDetail_Manufacturer, value => purchaseSKUDetailsModel.SKUPublisher = value},
                                            {PartialsResource.SoftwareSkuDetail_LicenseType, value => purchaseSKUDetailsModel.SKUPurchaseType = value},
                                            {PartialsResource.SoftwareSkuDetail_LicenseCount, value => purchaseSKUDetailsModel.Quantity = string.IsNullOrEmpty(value) ? 0 : Int32.Parse(value)},
                                            {PartialsResource.SoftwareSkuDetail_MaintenanceType, value => purchaseSKUDetailsModel.MaintainenceType = value},
                                            {PartialsResource.SoftwareSkuDetail_LanguageCode, value => purchaseSKUDetailsModel.Language = value},
                                            {PartialsResource.SoftwareSkuDetail_LicenseGroup, value => purchaseSKUDetailsModel.SKUPurchaseProgram = value},
                                            {PartialsResource.SoftwareSkuDetail_Pool, value => purchaseSKUDetailsModel.PurchaseProgramPool = value},
                                            {PartialsResource.SoftwareSkuDetail_PurchaseLevel, value => purchaseSKUDetailsModel.PurchaseLevel = value}
                                        };
        }

        /// <summary>
        /// Sets PurchaseEntitlements to rollback and re-evaluates to ensure if there is enough licenses to match again
        /// </summary>
        /// <param name="transactionIDs">EntitlementTransactionIds to rollback</param>
        public EntitlementTransactionResultSummary RollbackPurchaseLicenseRecommendationByEntitlementTransactionID(int[] transactionIDs)
        {
            EntitlementTransactionResultSummary results = null;
            var automationEngine = new AutomationEngine(this.DatabaseLayer, false);
            // Rollback and re-evaluation are done entirely by the automation engine, whose summary
            // is returned unchanged.
            results = automationEngine.RollbackTransactionsManual(transactionIDs);
            return results;
        }

        /// <summary>
        /// Accepts the entitlement recommendations of the given purchases.
        /// </summary>
        /// <param name="poDetailIDs">The ids of the purchases.</param>
        public EntitlementTransactionResultSummary AcceptPurchaseLicenseRecommendation(int[] poDetailIDs)
        {
            EntitlementTransactionResultSummary results = null;
            var automationEngine = new AutomationEngine(this.DatabaseLayer, false);
            // Acceptance runs the same manual execution that ProcessEntitlementTransactions uses
            // after saving, here without building any new transactions.
            results = automationEngine.ExecuteManual(poDetailIDs);
            return results;
        }


        /// <summary>
        /// Defers a transaction so that it isn't applied during a standard process. Also deletes any existing retired entitlement recommendations/transactions.
        /// </summary>
        /// <param name="poDetailIDs">Purchase ids to defer</param>
        public void DeferPurchases(int[] poDetailIDs)
        {
            // Deferral is delegated to the purchase processing logic. Deferred purchases then
            // appear in GetAllDeferredPurchases instead of GetAllPendingPurchases.
            var purchaseProcessingLogic = new PurchaseProcessingLogic(DatabaseLayer);
            purchaseProcessingLogic.DeferPurchases(poDetailIDs);
        }

        /// <summary>
        /// Puts a deferred transaction back to a 'pending' state. Should only be called when the user has requested it.
        /// </summary>
        /// <param name="poDetailIDs">Purchase ids to put back</param>
        public void MovePurchasesToPending(int[] poDetailIDs)
        {
            // Reverses DeferPurchases through the same processing logic, returning the purchases
            // to the pending list.
            var purchaseProcessingLogic = new PurchaseProcessingLogic(DatabaseLayer);
            purchaseProcessingLogic.UndoDeferPurchases(poDetailIDs);
        }

        /// <summary>
        /// Checks whether the current software identification process will reflect the latest license changes
        /// </summary>
        /// <returns>true if software identification is not finished after the stamp was set, otherwise false</returns>
        public bool HasPendingRecommendationsRecalculation()
        {
            bool hasPendingRecalculation = false;

            // A pending batch recalculation counts first. Only when there is none is the
            // scheduled-deadline setting checked.
            hasPendingRecalculation = m_batchProcessService.HasPendingProcessExecution(new int[] { (int)BatchProcessExecutionType.EntitlementRecommendationsRecalculation });

            if (!hasPendingRecalculation)
            {
                // If EntitlementRecommendationsRecalculation batch process doesn't exist, then check CO
                var setting = DatabaseLayer.Administration.ComplianceTenantSetting.GetBySettingNameID((int)GalveTix.Compliance.Database.API.TenantSetting.RecommendationsRecalculationDeadlineTime);
                // Any non-blank value in the deadline setting, as written by
                // RecalculateScheduledPurchases, counts as a pending recalculation.
                hasPendingRecalculation = !String.IsNullOrWhiteSpace(setting.SettingValue);
            }

            return hasPendingRecalculation;
        }

        public GalveTix.Compliance.Database.API.SoftwareSku GetSoftwareSkuByID(int skuId)
        {
            GalveTix.Compliance.Database.API.SoftwareSku sku = this.DatabaseLayer.SoftwareSku.GetByID(skuId);
            return sku;
        }

        public GalveTix.Compliance.Database.API.SoftwareSku GetSoftwareSku(string sku)
        {
            // First throws when no SKU has this code, so callers must pass an existing SKU. With
            // several matches, the first returned is used.
            var skuObj = this.DatabaseLayer.SoftwareSku.GetAllBySKU(sku).First();
            return skuObj;
        }

        /// <summary>
        /// Removes the recommendation behind every transaction of the given purchases that has one.
        /// The comments in the two recalculation methods describe why this runs before
        /// recalculation.
        /// </summary>
        private void DeleteEntitlementRecommendations(IEnumerable<int> ids)
        {
            var recommendations = DatabaseLayer.Procedures.EntitlementTransactionGetManyByPurchaseOrderDetailID(ids.ToArray(), false);
            foreach (GalveTix.Compliance.Database.API.EntitlementTransaction et in recommendations)
            {
                // Transactions with no recommendation ID are skipped, since there is nothing to
                // remove for them.
                if (!et.IsEntitlementRecommendationIDNull)
                {
                    DatabaseLayer.EntitlementRecommendation.RemoveByID(et.EntitlementRecommendationID);
                }
            }
        }
    }
}
