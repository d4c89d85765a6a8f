/*
 * Serves the web layer's software-license features. It reads license lists, grids, consumption,
 * history and search results through the shared Session. It saves and deletes licenses through the
 * injected persistence strategy, then asks stored procedures to reprocess alerts. It also drives
 * license creation, allocation, partial renewal and the accepting or ignoring of update proposals.
 * Most grid readers first point the Session at a SQL table function (SetChangesTableFunction or
 * OverrideTableName) and only then call Session.Query for the same model type, so each override is
 * set before the query it configures. Tree grids defer that override to a GridQueryable callback
 * that receives the grid's expanded ids, and allocation work shares private builders for a @Keys
 * pre-SQL prefix and an OPTION (RECOMPILE) suffix.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Web;
using GalveTix.Compliance.Database.API;
using GalveTix.Compliance.Logic.Core.API;
using GalveTix.Compliance.Logic.Core.API.InfosAndCollections;
using GalveTix.Compliance.Logic.Core.API.Licensing;
using GalveTix.Compliance.Logic.Core.Impl;
using GalveTix.Compliance.Logic.Core.Impl.ProcessingEngines;
using GalveTix.Compliance.Logic.Core.Impl.Licensing;
using GalveTix.Database.Xpo;
using Welrotec.Web.Core;
using Welrotec.Web.Core.Caching;
using Welrotec.Web.Core.Models;
using Welrotec.Web.Core.Persistence;
using Welrotec.Web.Data;
using Welrotec.Web.Data.ViewModels;
using Welrotec.Web.Logic.Persistence;
using Welrotec.Web.Logic.Services.SystemSettings;
using Welrotec.Web.Core.Properties;
using DevExpress.Data.Filtering;
using DevExpress.Xpo.DB;
using Welrotec.Web.Data.ViewModels.Reports;
using Welrotec.Web.Data.ViewModels.Purchases;

namespace Welrotec.Web.Logic.Services.Licenses
{
    /// <summary>
    /// Manage license services for the web
    /// </summary>
    public class LicensesService : LogicServiceBase<ILicensesService>, ILicensesService
    {
        /// <summary>
        /// Strategy that loads, refreshes and saves LicenseEditModel instances and manages license
        /// keys; the constructor rejects null, and the field is only assigned there.
        /// </summary>
        private Persistence.LicenseEditPersistenceStrategy m_persistence;
        private ISystemSettingsService m_systemSettings;

        private const string c_LicenseKeys_Directory_Name = "LicenseKeys";
        private const string c_LicenseKeys_File_Name = "source";
        private const string c_LicenseKeys_File_Extension = ".csv";
        /// <summary>
        /// Dependency name given to the context-scoped cache invalidation, so that exemption reason
        /// edits drop the cache entries registered under it.
        /// </summary>
        private const string c_ExemptionReasonDependency = "ExemptionReason";

        /// <summary>
        /// Column header that ImportLicenseKeysFile looks up in each imported record's properties
        /// to find the license key value.
        /// </summary>
        public const string c_LicenseKeyColumnHeader = "LicenseKeyValue";
        /// <summary>
        /// Resource names for sentinel dropdown entries: c_All leads the purchase type list and,
        /// for a matching publisher entry, supplies nothing but its text; c_None is the only entry
        /// when no purchasing program matches; c_Any leads the maintenance list; c_AllOf's display
        /// text is the 'All ... {0}' template filled with a publisher name.
        /// </summary>
        public const string c_All = "LicenseCreation.All";
        public const string c_None = "LicenseCreation.None";
        public const string c_Any = "LicenseCreation.Any";
        public const string c_AllOf = "LicenseCreation.AllOf";

        /// <summary>
        /// ctor, init member variables
        /// </summary>
        /// <param name="databaseLayer"></param>
        /// <param name="persistence"></param>
        /// <param name="systemSettings"></param>
        public LicensesService(GalveTix.Compliance.Database.API.IComplianceDatabaseLayer databaseLayer, Persistence.LicenseEditPersistenceStrategy persistence, ISystemSettingsService systemSettings)
            : base(databaseLayer)
        {
            // Null persistence or settings throws here, before either field is set; databaseLayer
            // is handed to the base constructor without a check in this class.
            Ensure.ArgumentNotNull("persistence", persistence);
            Ensure.ArgumentNotNull("system settings", systemSettings);
            m_persistence = persistence;
            m_systemSettings = systemSettings;
        }

        #region License
        /// <summary>
        /// Get all licenses
        /// </summary>
        public IEnumerable<LicenseListModel> GetAllLicenses()
        {
            // The custom property descriptions for the SoftwareLicense property type are passed as
            // a delegate, so QueryCustom can add those property columns to each license row.
            var result = Session.QueryCustom<LicenseListModel>(() => CustomPropertyHelper.GetAllCustomPropertiesInfoForObject((int)CustomPropertyType.SoftwareLicense));
            return result;
        }

        /// <summary>
        /// Get empty license model for edit
        /// </summary>
        public LicenseEditModel GetEmptyLicenseForEdit(int licenseTypeId)
        {
            // Delegates to the persistence strategy; the license type id selects what kind of
            // blank model is built.
            return m_persistence.LoadEmpty(licenseTypeId);
        }

        /// <summary>
        /// Get model for license edit
        /// </summary>
        public LicenseEditModel GetLicenseForEdit(int licenseId)
        {
            // ProcessLicensePartialRenewal reuses this load to clone an existing license into a
            // new one.
            var model = m_persistence.Load(licenseId);
            return model;
        }

        /// <summary>
        /// Get model for multiple licenses edit
        /// </summary>
        public LicenseEditModel GetLicensesForEdit(int[] licenseIds)
        {
            // Several license ids produce one combined edit model for editing many licenses at
            // once.
            var model = m_persistence.LoadMultiple(licenseIds);
            return model;
        }

        /// <summary>
        /// Get list of applications belonging to a license
        /// </summary>
        public IEnumerable<ApplicationListModel> GetApplications(int? licenseId, ListChanges<int, ApplicationListModel> changes)
        {
            // The {0} placeholder receives licenseId, which may be null, and @Changes receives the
            // caller's pending grid changes, so the rows returned reflect those edits; the Query
            // call below reads from this function.
            Session.SetChangesTableFunction("dbo.Grid_ApplicationListModelByLicense({0}, @Changes)", changes, licenseId);
            return Session.Query<ApplicationListModel>();
        }

        /// <summary>
        /// Get list of manual applications belonging to a license
        /// </summary>
        public IEnumerable<ApplicationListModel> GetManualApplications(int? licenseId, ListChanges<int, ApplicationListModel> changes)
        {
            // Same pattern as GetApplications, but bound to the manual applications function, so
            // only that function's rows come back.
            Session.SetChangesTableFunction("dbo.Grid_ManualApplicationListModelByLicense({0}, @Changes)", changes, licenseId);
            return Session.Query<ApplicationListModel>();
        }

        /// <summary>
        /// Get list of additional applications (additional secondary applications not part of the license rights) belonging to a license
        /// </summary>
        public IEnumerable<AdditionalApplicationListModel> GetAdditionalApplications(int? licenseId, ListChanges<int, ApplicationListModel> manualChanges)
        {
            // The pending changes passed here are typed on ApplicationListModel even though the
            // rows are AdditionalApplicationListModel; they go to the function's @Changes
            // parameter unchanged.
            Session.SetChangesTableFunction("dbo.Grid_AdditionalApplicationListModelByLicense({0}, @Changes)", manualChanges, licenseId);
            return Session.Query<AdditionalApplicationListModel>();
        }

        /// <summary>
        /// Get list of purchases belonging to a license
        /// </summary>
        public IEnumerable<LicensePurchaseListModel> GetPurchases(int? licenseId, ListChanges<string, LicensePurchaseEditModel> changes, bool showOnlyCurrentPurchases = false)
        {
            // The function receives the license id and the pending purchase changes keyed by
            // string.
            Session.SetChangesTableFunction("dbo.Grid_PurchaseListModelByLicense({0}, @Changes)", changes, licenseId);
            // With showOnlyCurrentPurchases false the predicate is true for every row; with true
            // only rows whose IsActive is set remain, e.g. three purchases with one inactive give
            // two rows.
            return Session.Query<LicensePurchaseListModel>().Where(pod => (!showOnlyCurrentPurchases || pod.IsActive));
        }

        /// <summary>
        /// Get list of purchase transactions belonging to the list of purchaseOrderIDs
        /// </summary>
        public IEnumerable<LicensePurchaseListModel> GetPurchaseTransactionsForLicenseCreation(int[] purchaseIDs)
        {
            // Switches the purchase list to a creation-specific source that takes no license
            // parameter, then keeps only rows whose PurchaseOrderDetailID is in purchaseIDs; the
            // null test inside the predicate makes a null array match no rows.
            Session.OverrideTableName<LicensePurchaseListModel>("dbo.Grid_PurchaseListModelLicenseCreation");
            return Session.Query<LicensePurchaseListModel>().Where(p => purchaseIDs != null && purchaseIDs.Contains(p.PurchaseOrderDetailID));
        }

        /// <summary>
        /// Get consumption list of users belonging to a license
        /// </summary>
        public IEnumerable<LicenseUserConsumptionListModel> GetUserConsumption(int? licenseId, ListChanges<int, LicenseUserConsumptionEditModel> changes)
        {
            // User consumption rows come from the function bound to this license id and the
            // pending changes keyed by int.
            Session.SetChangesTableFunction("dbo.Grid_LicenseUserConsumptionListModelByLicense({0}, @Changes)", changes, licenseId);
            return Session.Query<LicenseUserConsumptionListModel>();
        }

        /// <summary>
        /// Get consumption list of users belonging to a license
        /// </summary>
        public IEnumerable<LicenseCALUserConsumptionListModel> GetCALUserConsumption(int? licenseId, ListChanges<string, LicenseCALUserConsumptionEditModel> changes)
        {
            // CAL user consumption takes changes keyed by string, unlike the user consumption list
            // above, which uses int keys.
            Session.SetChangesTableFunction("dbo.Grid_LicenseCALUserConsumptionListModelByLicense({0}, @Changes)", changes, licenseId);
            return Session.Query<LicenseCALUserConsumptionListModel>();
        }

        /// <summary>
        /// Get consumption list of device belonging to a license
        /// </summary>
        public IEnumerable<LicenseCALDeviceConsumptionListModel> GetCALDeviceConsumption(int? licenseId, ListChanges<string, LicenseCALDeviceConsumptionEditModel> changes)
        {
            // CAL device consumption follows the same bind-then-query order as the other
            // consumption lists.
            Session.SetChangesTableFunction("dbo.Grid_LicenseCALDeviceConsumptionListModelByLicense({0}, @Changes)", changes, licenseId);
            return Session.Query<LicenseCALDeviceConsumptionListModel>();
        }

        /// <summary>
        /// Get consumption list of computers belonging to a license
        /// </summary>
        public IEnumerable<LicenseComputerConsumptionListModel> GetComputerConsumption(int? licenseId, ListChanges<string, LicenseComputerConsumptionEditModel> changes)
        {
            // Check if grid is tree. In that case we need to pass the parameter to the sproc for filtering the data
            var gridQueryable = new GridQueryable<LicenseComputerConsumptionListModel>(Session.Query<LicenseComputerConsumptionListModel>(), (wrapper, compConsumption) =>
                {
                    // the expandend ids are tuples (recordType, parentId) we need to transform them before passing
                    var expandedIds = Conversion.ToXml(((wrapper.ExpandedIds != null) ? wrapper.ExpandedIds.Cast<string>() : new List<string>()));
                    // A null changes argument becomes an empty change set, so the function always
                    // gets an XML value rather than null.
                    var changesXml = (changes ?? new ListChanges<string, LicenseComputerConsumptionEditModel>()).ToXml();
                    // The table override is set inside the callback that GridQueryable invokes
                    // with its wrapper, so IsTree and the expanded ids come from the current grid
                    // request; the arguments go in the order license id, tree flag, changes XML,
                    // expanded-node XML.
                    Session.OverrideTableName<LicenseComputerConsumptionListModel>("dbo.Grid_LicenseComputerConsumptionListModelByLicense({0}, {1}, {2}, {3})", licenseId, wrapper.IsTree, new XpoXmlValue(changesXml), new XpoXmlValue(expandedIds));

                    // The queryable is returned unchanged; only the session's table mapping was
                    // altered for this model type.
                    return compConsumption;
                });

            // Returned before any override is applied; the function binding happens only when
            // GridQueryable runs the callback.
            return gridQueryable;
        }

        /// <summary>
        /// Get consumption list of Oracle Instances belonging to a license
        /// </summary>
        public IEnumerable<LicenseOracleInstanceConsumptionListModel> GetOracleInstanceConsumption(int? licenseId, ListChanges<string, LicenseOracleInstanceConsumptionEditModel> changes)
        {
            // Check if grid is tree. In that case we need to pass the parameter to the sproc for filtering the data
            var gridQueryable = new GridQueryable<LicenseOracleInstanceConsumptionListModel>(Session.Query<LicenseOracleInstanceConsumptionListModel>(), (wrapper, oracleConsumption) =>
                {
                    // the expandend ids are tuples (recordType, parentId) we need to transform them before passing
                    var expandedIds = Conversion.ToXml(((wrapper.ExpandedIds != null) ? wrapper.ExpandedIds.Cast<string>() : new List<string>()));
                    // As with computer consumption, a missing change set is replaced by an empty
                    // one before it is serialised to XML.
                    var changesXml = (changes ?? new ListChanges<string, LicenseOracleInstanceConsumptionEditModel>()).ToXml();
                    // Bound to the Oracle instance consumption function with the same
                    // four-argument order: license id, tree flag, changes XML, expanded ids XML.
                    Session.OverrideTableName<LicenseOracleInstanceConsumptionListModel>("dbo.Grid_LicenseOracleInstanceConsumptionListModelByLicense({0}, {1}, {2}, {3})", licenseId, wrapper.IsTree, new XpoXmlValue(changesXml), new XpoXmlValue(expandedIds));

                    return oracleConsumption;
                });

            // The caller receives the wrapper; the Oracle instance function is chosen only when
            // the grid evaluates it.
            return gridQueryable;
        }

        /// <summary>
        /// Get consumption list of computers belonging to a license
        /// </summary>
        public IEnumerable<LicenseComputerConsumptionListModel> GetPVUComputerConsumption(int? licenseId, ListChanges<string, LicenseComputerConsumptionEditModel> changes)
        {
            // Check if grid is tree. In that case we need to pass the parameter to the sproc for filtering the data
            var gridQueryable = new GridQueryable<LicenseComputerConsumptionListModel>(Session.Query<LicenseComputerConsumptionListModel>(), (wrapper, compConsumption) =>
            {
                // the expandend ids are tuples (recordType, parentId) we need to transform them before passing
                var expandedIds = Conversion.ToXml(((wrapper.ExpandedIds != null) ? wrapper.ExpandedIds.Cast<string>() : new List<string>()));
                // Uses the same change model type as GetComputerConsumption, so the two readers
                // take identical change sets.
                var changesXml = (changes ?? new ListChanges<string, LicenseComputerConsumptionEditModel>()).ToXml();
                // Differs from GetComputerConsumption only in the function name; both map onto
                // LicenseComputerConsumptionListModel, and the last override set before a query
                // decides which function is read.
                Session.OverrideTableName<LicenseComputerConsumptionListModel>("dbo.Grid_LicensePVUComputerConsumptionListModelByLicense({0}, {1}, {2}, {3})", licenseId, wrapper.IsTree, new XpoXmlValue(changesXml), new XpoXmlValue(expandedIds));

                return compConsumption;
            });

            return gridQueryable;
        }

        /// <summary>
        /// Get License history
        /// </summary>
        public IEnumerable<LicenseHistoryListModel> GetHistory(int? licenseId)
        {
            // History rows are selected by the license id through the session's history-model
            // query.
            return Session.GetHistoryModel<LicenseHistoryListModel>(h => h.SoftwareLicenseID == licenseId);
        }

        /// <summary>
        /// Get License group assignment history
        /// </summary>
        public IEnumerable<LicenseEnterpriseEntitlementHistory> GetGroupAssignmentHistory(int? licenseId, string groupExId)
        {
            // Both the license id and the group external id must match for a history row to be
            // returned.
            return Session.Query<LicenseEnterpriseEntitlementHistory>().Where(h => h.SoftwareLicenseID == licenseId && h.GroupExID == groupExId);
        }

        /// <summary>
        /// Get Software License products
        /// </summary>
        public IEnumerable<SoftwareLicenseProductListModel> GetSoftwareLicenseProductsByLicenseID(int? licenseId, ListChanges<int, SoftwareLicenseProductChangesModel> changes)
        {
            // Product rows for the license come from the function with pending product changes
            // applied; GetOnlySoftwareLicenseProductByLicenseID builds on this list.
            Session.SetChangesTableFunction("dbo.SoftwareLicenseProductListModelWithChanges({0}, @Changes)", changes, licenseId);

            return Session.Query<SoftwareLicenseProductListModel>();
        }

        /// <summary>
        /// Get the software license product of a license when the license has exactly one product
        /// </summary>
        public SoftwareLicenseProductEditModel GetOnlySoftwareLicenseProductByLicenseID(int? licenseId, ListChanges<int, SoftwareLicenseProductChangesModel> changes, out int[] productIds)
        {
            int productId = 0;
            // Only product ids are projected and materialised, so the caller gets every id through
            // the out parameter whether there are zero, one or several.
            productIds = GetSoftwareLicenseProductsByLicenseID(licenseId, changes).AsQueryable().Select(prod => prod.SoftwareTitleProductID).ToArray();
            // Only an exactly-one list selects a product: e.g. ids [7] give productId 7, while []
            // or [7, 9] leave productId 0, and the method then returns null.
            if (productIds.Length == 1)
            {
                productId = productIds.Single();
            }

            // A productId of 0 is the signal for "no single product"; only a nonzero id triggers
            // the product edit model load.
            var model = (productId != 0) ? this.GetSoftwareLicenseProductByID(licenseId, productId, changes) : null;
            return model;
        }

        /// <summary>
        /// Loads the first row of the product edit function for this license and product, with
        /// pending changes applied, then fills its version and edition choice lists; returns null
        /// when the function yields no row.
        /// </summary>
        public SoftwareLicenseProductEditModel GetSoftwareLicenseProductByID(int? licenseId, int productId, ListChanges<int, SoftwareLicenseProductChangesModel> changes)
        {
            // Get the applications
            Session.SetChangesTableFunction("dbo.SoftwareLicenseProductEditModelByID({0}, {1}, @Changes)", changes, licenseId, productId);
            var model = Session.Query<SoftwareLicenseProductEditModel>().FirstOrDefault();

            // load downgrade and upgrade rights.
            if (model != null)
            {
                // The upgrade and downgrade lists are built only for a found model, because they
                // are read using its CurrentSoftwareTitleID.
                UpdateSoftwareLicenseProductUpgradeAndDowngradeRights(model);
            }

            return model;
        }

        /// <summary>
        /// Get model for restriction edit
        /// </summary>
        public IEnumerable<RestrictionListModel> GetRestriction(int? licenseId, ListChanges<string> changes)
        {
            // Restrictions take a plain string change list rather than a keyed edit model list,
            // and are bound to the license id in the same way.
            Session.SetChangesTableFunction("dbo.Grid_RestrictionListModelByLicense({0}, @Changes)", changes, licenseId);
            return Session.Query<RestrictionListModel>();
        }

        /// <summary>
        /// Save single license
        /// </summary>
        public void SaveLicense(LicenseEditModel license)
        {
            // The save runs first because the alert procedures below read
            // license.SoftwareLicenseID; ProcessLicensePartialRenewal depends on that id being the
            // stored one after saving a clone whose id was 0.
            m_persistence.Save(license);
            // Each alert procedure receives a one-element array holding just this license;
            // maintenance-purchase alerts run before the cloud service provider alerts.
            DatabaseLayer.Procedures.ProcessAlertsForSoftwareLicensesRelatedToMaintenancePurchases(new int[] { license.SoftwareLicenseID });
            DatabaseLayer.Procedures.ProcessAlertsForSoftwareLicensesCloudServiceProviders(new int[] { license.SoftwareLicenseID });

        }

        /// <summary>
        /// Delete the licenses specified by the Primary Key values
        /// </summary>
        /// <param name="licenseIds">The Primary Key values corresponding to the licenses to delete</param>
        /// <returns>The number of deleted licenses</returns>
        public int DeleteLicenses(IEnumerable<int> licenseIds)
        {
            // Detail ids are gathered before the delete, from entitlement transactions of these
            // licenses that are in the SoftwareLicenseDelete recommendation state; Distinct keeps
            // each detail id once even when several transactions share it.
            int[] purchaseOrderIds = Session.Query<EntitlementTransaction>()
                .Where(et => licenseIds.Contains(et.SoftwareLicenseID) && et.EntitlementRecommendationStateID == (int)EntitlementRecommendationState.SoftwareLicenseDelete)
                .Select(et => et.PurchaseOrderDetailID)
                .Distinct()
                .ToArray();

            // The delete is attributed to the current user with the action text "delete"; the
            // count this call returns is what the method reports, and the purchase alerts are
            // processed only afterwards.
            int deletedCount = Session.DeleteObjectsByCurrentUser<SoftwareLicense>(licenseIds, "delete");
            DatabaseLayer.Procedures.ProcessAlertsForPurchaseOrderDetailsRelatedToLicense(purchaseOrderIds);
            return deletedCount;
        }
        #endregion


        #region Helper Functions
        /// <summary>
        /// Get All Purchase Types
        /// </summary>
        /// <returns>All Purchasing Programs</returns>
        [Cache(CacheScope.Application, 3600, "Culture")]
        public NameIDInfoI18NCollection GetAllPurchaseTypes()
        {
            var programs = new NameIDInfoI18NCollection();

            // get the purchase types
            SoftwareLicensePurchaseTypeCollection purchaseTypes = DatabaseLayer.SoftwareLicensePurchaseType.GetAll();
            foreach (var purchaseType in purchaseTypes)
            {
                programs.Add(new NameIDInfoI18N(purchaseType.SoftwareLicensePurchaseTypeID, purchaseType.SoftwareLicensePurchaseTypeResourceName, purchaseType.SoftwareLicensePurchaseTypeDefaultValue));
            }

            // Sorting runs before the 'All' entry is inserted at index 0, so that entry stays
            // first whatever its display text; its id 0 is what SetupCreateLicenseModel preselects
            // and what SaveNewLicense turns into a null purchase type.
            programs.SortByDisplayName();
            // The display text of the 'All' entry is taken from the UI resource, and its resource
            // name is c_All.
            programs.Insert(0, new NameIDInfoI18N(0, LicensesService.c_All, Resources.UiHelper_EmptyValue_All));

            return programs;
        }

        /// <summary>
        /// Get Purchasing Programs
        /// </summary>
        /// <param name="publisherName">Publisher name</param>
        /// <returns>All Purchasing Programs</returns>
        public NameIDInfoI18NCollection GetPurchasingPrograms(string publisherName)
        {
            var programs = new NameIDInfoI18NCollection();

            // A null or empty publisher loads no programs at all, which leads to the single 'None'
            // entry further down.
            if (!String.IsNullOrEmpty(publisherName))
            {
                // get the purchasing programs
                PurchaseProgramCollection purchasePrograms = DatabaseLayer.PurchaseProgram.GetAll();
                // Publisher names are compared case-insensitively, so 'abc' matches programs
                // stored under 'ABC'; the program name serves as both resource name and default
                // text.
                var publisherPurchasePrograms = purchasePrograms.Where(p => String.Compare(p.PublisherName, publisherName, true) == 0);
                foreach (var purchaseProgram in publisherPurchasePrograms)
                {
                    programs.Add(new NameIDInfoI18N(purchaseProgram.PurchaseProgramID, purchaseProgram.Name, purchaseProgram.Name));
                }
                programs.SortByDisplayName();
            }

            // Programs exist here only when publisherName was non-empty, so the plain 'All' text
            // below is used only for a whitespace-only publisher name that matched.
            if (programs.Count > 0)
            {
                var allOf = new NameIDInfoI18N(0, LicensesService.c_AllOf, Resources.UiHelper_EmptyValue_All + " {0}");
                var all = new NameIDInfoI18N(0, LicensesService.c_All, Resources.UiHelper_EmptyValue_All);
                // With a publisher the text comes from the c_AllOf template, e.g. template 'All
                // {0}' and publisher 'abc' give 'All abc'; the inserted entry has id 0 and an
                // empty resource name.
                var allDisplayName = string.IsNullOrWhiteSpace(publisherName) ? all.DisplayName : string.Format(allOf.DisplayName, publisherName);
                programs.Insert(0, new NameIDInfoI18N(0, string.Empty, allDisplayName));
            }
            else
            {
                // With no programs the list holds only the 'None' sentinel with id 0; it is
                // appended rather than inserted because the list is empty.
                programs.Add(new NameIDInfoI18N(0, LicensesService.c_None, Resources.UiHelper_EmptyValue_None));
            }

            return programs;
        }

        /// <summary>
        /// Get Maintenance Types
        /// </summary>
        /// <returns></returns>
        [Cache(CacheScope.Application, 3600, "Culture")]
        public NameIDInfoI18NCollection GetAllMaintenanceTypes()
        {
            var maintenance = new NameIDInfoI18NCollection();
            // Id -1 marks 'Any'; SetupCreateLicenseModel preselects -1, and GetLicenseModel treats
            // maintenance -1 or null as no maintenance filter.
            maintenance.Add(new NameIDInfoI18N(-1, LicensesService.c_Any, Resources.UiHelper_EmptyValue_Any));
            // GetLicenseModel converts the chosen id with Convert.ToBoolean, so any nonzero id is
            // read as wanting software assurance and zero as not wanting it.
            maintenance.Add(new NameIDInfoI18N((int)MaintenanceType.MaintenanceYes, "MaintenanceType.Yes", "[Yes]"));
            maintenance.Add(new NameIDInfoI18N((int)MaintenanceType.MaintenanceNo, "MaintenanceType.No", "[No]"));
            return maintenance;
        }

        [Cache(CacheScope.Application, 3600, "Culture")]
        public NameIDInfoI18NCollection GetAllLicenseTypes()
        {
            var licType = new NameIDInfoI18NCollection();

            // Get the license type filter persistence(this uses the metrics)
            var persistence = new LicenseTypePersistence(DatabaseLayer);
            // The persistence returns only the supported license types; the TV-only type is then
            // removed from that returned collection before the list is built.
            SoftwareLicenseTypeCollection licenseTypes = persistence.SoftwareLicenseTypeGetAllSupportedTypes();

            //Exclude TV only license type.
            var typeTvOnly = licenseTypes.FirstOrDefault(type => type.SoftwareLicenseTypeID == (int)LicenseType.TVOnlyLicense);
            // The removal happens only when the type is present, so a collection without the
            // TV-only type passes through unchanged.
            if (typeTvOnly != null)
            {
                licenseTypes.Remove(typeTvOnly);
            }

            // add the types into the list
            foreach (SoftwareLicenseType type in licenseTypes)
            {
                licType.Add(new NameIDInfoI18N(type.SoftwareLicenseTypeID, type.TypeResourceName, type.TypeDefaultValue));
            }
            // Unlike the purchase type list, no 'All' entry is added; the list holds only real
            // types, sorted by display name.
            licType.SortByDisplayName();
            return licType;
        }

        /// <summary>
        /// Setup the license creation model: it gets all the dropdown values and populates
        /// the model with it.
        /// </summary>
        /// <param name="model">License create from template model.</param>
        /// <param name="Id">The license id of a source license for the new license.
        /// (That license's purchases will be copied to the new license.)</param>
        public void SetupCreateLicenseModel(LicenseCreateFromTemplateModel model, int? Id, bool addPurchaseOrders = true)
        {
            // The model must not be null; every dropdown below is written onto it.
            Ensure.ArgumentNotNull("model", model);

            // get all the purchase types
            model.PurchaseType = new StringWithKey<int?>(0, GetAllPurchaseTypes());

            // license purchase default must be 'Subscription for License Only'
            int licenseType = (int)LicenseType.SubscriptionforLicenseOnly;
            // A license type already chosen on the model stays selected; otherwise the
            // SubscriptionforLicenseOnly default set above is used.
            if (model.LicenseType != null)
            {
                licenseType = model.LicenseType.Key;
            }
            // SAP license types are filtered out of the creation dropdown, and the remaining items
            // are copied into a fresh collection that is passed to StringWithKey.
            var stringWithKey = GetAllLicenseTypes().Where(t => !LicenseTypePersistence.SAPLicenseTypes.Contains(t.ID));
            var stringWithKeyList = new NameIDInfoI18NCollection();
            stringWithKeyList.AddRange(stringWithKey);
            // The selection key may be a type that is absent from the filtered list, e.g. a
            // previously chosen SAP type.
            model.LicenseType = new StringWithKey<int>(licenseType, stringWithKeyList);

            // get the purchasing programs
            model.PurchasingProgram = new StringWithKey<int?>(0, GetPurchasingPrograms(string.Empty));

            // get the maintenance linking programs
            model.Maintenance = new StringWithKey<int>(-1, GetAllMaintenanceTypes());

            // Both locals are assigned only inside the branches that use them.
            SoftwareTitleInfo selectedSoftwareTitleInfo;
            IEnumerable<LicensePurchaseListModel> purchaseTransactions;

            // Load the name from the software title
            if (model.SelectedSoftwareTitleID != 0)
            {
                // A nonzero title id is looked up through the stored procedure; the result is then
                // used at once to build the names.
                selectedSoftwareTitleInfo = DatabaseLayer.Procedures.SoftwareTitleInfoRetrieveBySoftwareTitleID(model.SelectedSoftwareTitleID);
                // Publisher, product, version and edition are joined with single spaces and the
                // ends trimmed, e.g. '', 'Suite', '5', '' give ' Suite 5 ' and then 'Suite 5'; an
                // empty middle part would still leave a double space, and both ApplicationName and
                // LicenseName get the same text.
                model.ApplicationName = model.LicenseName = String.Format("{0} {1} {2} {3}", selectedSoftwareTitleInfo.Publisher, selectedSoftwareTitleInfo.ProductName, selectedSoftwareTitleInfo.SoftwareTitleVersion, selectedSoftwareTitleInfo.EditionName).Trim();
            }

            // Load the purchase transaction list added from purchase transactions data grid
            if (!String.IsNullOrWhiteSpace(model.SelectedPurchaseIDs))
            {
                // skip this if candidates license uses template applications
                if (addPurchaseOrders)
                {
                    // SelectedPurchaseIDs is a space-separated list, e.g. '12 40' gives [12, 40];
                    // Convert.ToInt32 below throws on a non-numeric token, and a doubled space
                    // produces an empty token that also throws.
                    var purchaseIDs = (model.SelectedPurchaseIDs).Split(' ');

                    // get the purchase transactions from the selected purchase IDs.
                    purchaseTransactions = GetPurchaseTransactionsForLicenseCreation(purchaseIDs.Select(i => Convert.ToInt32(i)).ToArray());
                    // Each returned purchase becomes an added purchase carrying its detail id and
                    // both adjustment counts; SaveNewLicense later turns this Added list into the
                    // entitlement dictionary.
                    foreach (var pt in purchaseTransactions)
                    {
                        model.Purchases.Added.Add(new LicensePurchaseEditModel
                        {
                            PurchaseOrderDetailID = pt.PurchaseOrderDetailID,
                            IsMaintenanceOnly = pt.IsMaintenanceOnly,
                            AdjustmentCountMaintenance = pt.AdjustmentCountMaintenance,
                            AdjustmentCountNonMaintenance = pt.AdjustmentCountNonMaintenance,
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Save new software license
        /// </summary>
        /// <param name="model">license create from template model.</param>
        /// <returns>
        /// (int) the license ID of the newly created license
        /// </returns>
        public int SaveNewLicense(LicenseCreateFromTemplateModel model)
        {
            Ensure.ArgumentNotNull("model", model);
            var licenseID = 0;
            SoftwareTitleInfo selectedSoftwareTitleInfo = null;

            // A new creation service is built per call over the same database layer, and the
            // LicenseCreation request is filled field by field below.
            ILicenseCreationService licenseCreator = new LicenseCreationService(DatabaseLayer);
            GalveTix.Compliance.Logic.Core.API.InfosAndCollections.LicenseCreation createLicense = new GalveTix.Compliance.Logic.Core.API.InfosAndCollections.LicenseCreation();
            createLicense.LicenseName = model.LicenseName;
            createLicense.CopyEditionAndVersion = true;
            // Keys are detail ids, with null becoming 0, and values are GetAdjustmentCount
            // results, with null becoming 0; ToDictionary throws when two added purchases share a
            // detail id, including two with null ids.
            createLicense.PurchaseOrderDetailsIDWithEntitlements = model.Purchases.Added.ToDictionary(p => p.PurchaseOrderDetailID.GetValueOrDefault(), p => p.GetAdjustmentCount().GetValueOrDefault());
            // Purchase type 0, the 'All' entry, means no purchase type, so it is stored as null.
            createLicense.SoftwareLicensePurchaseTypeID = model.PurchaseType.Key == 0 ? (int?)null : model.PurchaseType.Key;
            createLicense.LicenseTypeID = model.LicenseType.Key;
            // Only a positive selected model id counts as a metric; null, 0 or a negative id gives
            // null.
            var metricId = model.SelectedLicenseModelID != null && model.SelectedLicenseModelID > 0 ? model.SelectedLicenseModelID : (int?)null;
            // A template application yields a template carrying the metric; without one, a metric
            // alone still yields a template with a null application id; with neither, no template
            // is set.
            if (model.TemplateApplicationID != 0)
            {
                createLicense.LicenseTemplate = new LicenseTemplate(model.TemplateApplicationID, metricId);
            }
            else if (metricId != null)
            {
                createLicense.LicenseTemplate = new LicenseTemplate(null, metricId);
            }
            // A selected title becomes the primary title and supplies version, edition and
            // publisher; when its info is not found those fields stay unset. Without a title, a
            // positive template application id supplies the publisher from the model instead.
            if (model.SelectedSoftwareTitleID != 0)
            {
                createLicense.PrimarySoftwareTitleIDs.Add(model.SelectedSoftwareTitleID);
                selectedSoftwareTitleInfo = DatabaseLayer.Procedures.SoftwareTitleInfoRetrieveBySoftwareTitleID(model.SelectedSoftwareTitleID);
                if (selectedSoftwareTitleInfo != null)
                {
                    createLicense.Version = selectedSoftwareTitleInfo.SoftwareTitleVersion;
                    createLicense.Edition = selectedSoftwareTitleInfo.EditionName;
                    createLicense.Publisher = selectedSoftwareTitleInfo.Publisher;
                }
            }
            else if (model.TemplateApplicationID > 0)
            {
                // the license was created using a template application
                createLicense.Publisher = model.PublisherName;
            }
            // CreateLicense returns the created license; only its id is kept and returned.
            licenseID = licenseCreator.CreateLicense(createLicense).SoftwareLicenseID;

            // Only the maintenance-purchase alert procedure runs for a new license, whereas
            // SaveLicense also runs the cloud service provider procedure.
            DatabaseLayer.Procedures.ProcessAlertsForSoftwareLicensesRelatedToMaintenancePurchases(new int[] { licenseID });

            return licenseID;
        }

        /// <summary>
        /// Set up the licence model for edit
        /// </summary>
        public void SetModelForEdit(LicenseEditModel model)
        {
            // The persistence strategy refreshes the posted model in place; nothing is returned.
            m_persistence.RefreshModel(model);
        }

        /// <summary>
        ///  Get the license edit model
        /// </summary>
        /// <param name="softwareTitleID">The id of the software title selected in the create wizzard.</param>
        /// <returns>An IEnumerable with all license type matching the input argument.</returns>
        public IEnumerable<LicenseModelSelectionListModel> GetLicenseModel(int? softwareTitleID, int? templateApplicationID, int? purchaseType, int? purchaseProgram, int? maintenance, bool? showRecommendedModelsOnly, bool? showAllBundlesModel, string publisherName)
        {
            // Default values if not set for backwards compatibilty with Web Client
            if (!showRecommendedModelsOnly.HasValue)
            {
                // Both null flags default to true, so a caller that omits them gets recommended
                // models only, with bundle models included.
                showRecommendedModelsOnly = true;
            }
            if (!showAllBundlesModel.HasValue)
            {
                showAllBundlesModel = true;
            }

            var licenseModelList = new List<LicenseModelSelectionListModel>();
            // The legacy compliance core resolves templates and usage rights for this call.
            IComplianceCore complianceCore = CreateLegacyLogic();
            TemplateApplication templateApplication = null;
            // A nonzero software title id takes precedence and is resolved to its template through
            // the core; otherwise a nonzero template id builds a stub holding only that id and the
            // given publisher name.
            if (softwareTitleID.HasValue && softwareTitleID.Value != 0)
            {
                templateApplication = complianceCore.TemplateApplicationGetBySoftwareTitleID(softwareTitleID.Value);
            }
            else if (templateApplicationID.HasValue && templateApplicationID.Value != 0)
            {
                templateApplication = new TemplateApplication { TemplateApplicationID = templateApplicationID.Value, Publisher = publisherName };
            }

            // With neither id set no template exists, and the empty list is returned.
            if (templateApplication != null)
            {
                // get the list of selectable templates
                var templateUsageRights = complianceCore.TemplateUsageRightGetAll(templateApplication, string.Empty, showRecommendedModelsOnly.Value);

                // The core has already been asked for recommended-only rights when the flag is
                // set, and the filter below checks the flag again per template.
                foreach (TemplateUsageRight template in templateUsageRights.Items)
                {
                    // Null program, assurance and bundle names become empty strings in the list
                    // model.
                    var model = new LicenseModelSelectionListModel()
                    {
                        LicenseModelID = template.TemplateUsageRightID,
                        LicenseModelName = template.ProductUsageRights,
                        PurchaseProgram = template.PurchaseProgram ?? string.Empty,
                        SoftwareAssurance = template.SoftwareAssurance ?? string.Empty,
                        LicenseTypeID = template.LicenseTypeID,
                        LicenseType = template.LicenseType,
                        BundleName = template.BundleName ?? string.Empty,
                    };
                    // A template that is not a bundle maps to NoBundle, a bundle that is primary
                    // maps to Primary, and any other bundle maps to Secondary.
                    var bundleType = BundleType.NoBundle;
                    if (template.IsBundle)
                    {
                        bundleType = BundleType.Secondary;
                        if (template.IsPrimary)
                        {
                            bundleType = BundleType.Primary;
                        }
                    }
                    model.BundleType = bundleType;

                    // add to the list only if we match what the user chose in the purchase search drop-down lists
                    if ((!purchaseType.HasValue || purchaseType.Value == 0 || purchaseType.Value == template.SoftwareLicensePurchaseTypeID) && (!purchaseProgram.HasValue || purchaseProgram.Value == 0 || purchaseProgram.Value == template.PurchaseProgramIDNullable) && (!maintenance.HasValue || maintenance.Value == -1 || string.Compare(template.SoftwareAssurance, "yes", StringComparison.InvariantCultureIgnoreCase) == 0 == Convert.ToBoolean(maintenance)) && (!showRecommendedModelsOnly.Value || showRecommendedModelsOnly.Value && template.Recommended) && (showAllBundlesModel.Value || !template.IsBundle || template.IsPrimary) && (!template.IsBundle || template.Recommended))
                    {
                        // Added only when all six conditions hold: purchase type null, 0 or equal;
                        // program null, 0 or equal; maintenance null, -1, or a 'yes' assurance
                        // matching a nonzero id; recommended when required; bundles shown or the
                        // template is not a secondary bundle; and any bundle is recommended. E.g.
                        // maintenance 0 keeps only templates whose SoftwareAssurance is not 'yes'.
                        licenseModelList.Add(model);
                    }
                }
            }
            // Templates are added in the order the core returns them; no sorting is applied here.
            return licenseModelList;
        }

        /// <summary>
        /// Get Oracle user consumption list
        /// </summary>
        /// <param name="licenseId">License Id</param>
        /// <param name="changes">changes</param>
        /// <returns>ordered list of computers with consumption</returns>
        public IEnumerable<OracleUserConsumptionListModel> GetOracleUserApplicationConsumption(int? licenseId, ListChanges<int, OracleUserConsumptionEditModel> changes)
        {
            // Stays null when licenseId is null, so callers get null rather than an empty
            // sequence.
            IEnumerable<OracleUserConsumptionListModel> result = null;

            if (licenseId.HasValue)
            {
                SoftwareLicense license = this.Session.EnsureObjectByKey<SoftwareLicense>(licenseId.Value);
                // The license is loaded first for its type, and this stored procedure runs before
                // the grid function is chosen and queried, on every call that has a license id.
                Session.ExecuteProcedure("dbo.OracleUserConsumptionUpdateOracleInstanceSoftwareLicense");

                var format = "dbo.Grid_OracleUserConsumptionListModelByLicense({0}, {1})";
                // The OracleApplicationPackage license type switches to the application-level
                // function; both variants take the license id and the changes XML, and a null
                // change set becomes an empty one.
                if (license.LicenseTypeID == (int)LicenseType.OracleApplicationPackage)
                {
                    format = "dbo.Grid_OracleApplicationUserConsumptionListModelByLicense({0}, {1})";
                }
                Session.OverrideTableName<OracleUserConsumptionListModel>(format, licenseId, new XpoXmlValue((changes ?? new ListChanges<int, OracleUserConsumptionEditModel>()).ToXml()));

                result = Session.Query<OracleUserConsumptionListModel>();
            }
            return result;
        }

        /// <summary>
        /// Get all license expiry details.
        /// </summary>
        /// <returns>Enumerable of LicenseListModel</returns>
        public IEnumerable<LicenseListModel> GetAllLicenseExpiry()
        {
            // The source is overridden first, so the custom-property query that follows reads
            // license expiry rows instead of the default license list.
            Session.OverrideTableName<LicenseListModel>("GetAllLicenseExpiry");

            return Session.QueryCustom<LicenseListModel>(() => CustomPropertyHelper.GetAllCustomPropertiesInfoForObject((int)CustomPropertyType.SoftwareLicense));
        }

        /// <summary>
        /// Same custom-property query as GetAllLicenses, but read from the contract expiry source
        /// that is set just before it.
        /// </summary>
        public IEnumerable<LicenseListModel> GetAllContractsExpiry()
        {
            Session.OverrideTableName<LicenseListModel>("GetAllLicenseContractExpiry");

            return Session.QueryCustom<LicenseListModel>(() => CustomPropertyHelper.GetAllCustomPropertiesInfoForObject((int)CustomPropertyType.SoftwareLicense));
        }

        /// <summary>
        /// Get all software license exemption reasons
        /// </summary>
        public IEnumerable<SoftwareLicenseExemptionReasonInfo> GetAllSoftwareLicenseExemptionReasons()
        {
            return Session.Query<SoftwareLicenseExemptionReasonInfo>().OrderBy(e => e.ExemptionReason);
        }

        /// <summary>
        /// Checks if a softawre license exemption reason is in use
        /// </summary>
        public bool SoftwareLicenseExemptionReasonInUse(int softwareLicenseExemptionReasonId)
        {
            return DatabaseLayer.Procedures.SoftwareLicenseExemptionReasonIsUsed(softwareLicenseExemptionReasonId);
        }

        /// <summary>
        /// Deletes a software license exemption reason
        /// </summary>
        public void DeleteSoftwareLicenseExemptionReason(int softwareLicenseExemptionReasonId)
        {
            // The context-scoped cache is invalidated before the procedure runs; create and rename
            // follow the same order.
            InvalidateExemptionReasonCache();
            DatabaseLayer.Procedures.SoftwareLicenseExemptionReasonDelete(softwareLicenseExemptionReasonId);
        }

        /// <summary>
        /// Gets a software license exemption reason by it's name
        /// </summary>
        public SoftwareLicenseExemptionReasonInfo GetSoftwareLicenseExemptionReasonByName(string softwareLicenseExemptionReasonName)
        {
            return DatabaseLayer.SoftwareLicenseExemptionReasonInfo.GetByExemptionReason(softwareLicenseExemptionReasonName);
        }

        /// <summary>
        /// Creates a new software license exemption reason entry
        /// </summary>
        public SoftwareLicenseExemptionReasonInfo SoftwareLicenseExemptionReasonEnsureExists(string softwareLicenseExemptionReasonName)
        {
            InvalidateExemptionReasonCache();
            return DatabaseLayer.Procedures.SoftwareLicenseExemptionReasonEnsureExists(softwareLicenseExemptionReasonName);
        }

        /// <summary>
        /// Renames a software license exemption reason
        /// </summary>
        public SoftwareLicenseExemptionReasonInfo SoftwareLicenseExemptionReasonRename(int softwareLicenseExemptionReasonId, string softwareLicenseExemptionReasonName)
        {
            InvalidateExemptionReasonCache();
            return DatabaseLayer.Procedures.SoftwareLicenseExemptionReasonRename(softwareLicenseExemptionReasonId, softwareLicenseExemptionReasonName);
        }

        /// <summary>
        /// Invalidate the ExemptionReason dependency.
        /// </summary>
        private void InvalidateExemptionReasonCache()
        {
            // Uses HttpContext.Current, so these exemption reason edits need an active HTTP
            // request; outside one, Current is null and the call throws.
            HttpContext.Current.Cache.InvalidateAllByScope(CacheScope.Context, c_ExemptionReasonDependency);
        }

        /// <summary>
        /// Get all software license Metric
        /// </summary>
        public IEnumerable<SoftwareLicenseMetricInfo> GetAllSoftwareLicenseMetric()
        {
            return Session.Query<SoftwareLicenseMetricInfo>().OrderBy(e => e.Name);
        }

        /// <summary>
        /// Rename a license Metric
        /// </summary>
        public void SoftwareLicenseMetricRename(int metricId, int licenseTypeId, string metricName)
        {
            DatabaseLayer.Procedures.SoftwareLicenseMetricRename(metricId, licenseTypeId, metricName);
        }

        /// <summary>
        ///  Save metric entry
        /// </summary>
        public int? SoftwareLicenseMetricEnsureExists(string metricName, int licenseTypeId)
        {
            return DatabaseLayer.Procedures.SoftwareLicenseMetricEnsureExists(metricName, licenseTypeId);
        }

        /// <summary>
        ///  Check duplicates
        /// </summary>
        public bool IsSoftwareLicenseMetricNotExist(string metricName)
        {
            // True when GetAllByName finds no metric with this name, i.e. FirstOrDefault returns
            // null.
            return (DatabaseLayer.SoftwareLicenseMetricInfo.GetAllByName(metricName).FirstOrDefault() == null);
        }

        /// <summary>
        ///  Delete metric
        /// </summary>
        public void DeleteSoftwareLicenseMetricById(int metricId)
        {
            // The procedure receives the metric id as its only argument.
            Session.ExecuteProcedure("dbo.SoftwareLicenseMetricRemoveUserDefinedById", metricId);
        }

        /// <summary>
        ///  Check used metric type
        /// </summary>
        public bool CheckMetricTypeNotInUse(int metricId)
        {
            // True when no license references the metric; only the first match is fetched.
            return Session.Query<SoftwareLicense>().Where(m => m.SoftwareLicenseMetricID == metricId).FirstOrDefault() == null;
        }

        /// <summary>
        /// Get all software license Metric based on LicenseTypeID
        /// </summary>
        public IEnumerable<SoftwareLicenseMetricInfo> GetAllSoftwareLicenseMetric(int licenseTypeId)
        {
            return Session.Query<SoftwareLicenseMetricInfo>().Where(m => m.SoftwareLicenseTypeID == licenseTypeId).OrderBy(e => e.Name);
        }
        #endregion

        /// <summary>
        ///  Get Payment Schedule for contracts
        /// </summary>
        public IEnumerable<ContractPaymentTreeListModel> GetContractsAndRelatedPaymentSchedules(int? licenseId, ListChanges<string, ContractPaymentTreeListModel> changes)
        {
            // Contract and payment rows use the same deferred tree-grid binding as the consumption
            // grids, including the empty change set when none is given.
            var gridQueryable = new GridQueryable<ContractPaymentTreeListModel>(Session.Query<ContractPaymentTreeListModel>(), (wrapper, contractPaymentSchedule) =>
            {
                // the expandend ids are tuples (recordType, parentId) we need to transform them before passing
                var expandedIds = Conversion.ToXml(((wrapper.ExpandedIds != null) ? wrapper.ExpandedIds.Cast<string>() : new List<string>()));
                var changesXml = (changes ?? new ListChanges<string, ContractPaymentTreeListModel>()).ToXml();
                // The arguments go in the order license id, tree flag, changes XML and expanded
                // ids XML, matching the function's four placeholders.
                Session.OverrideTableName<ContractPaymentTreeListModel>("dbo.Grid_ContractPaymentListModelbyLicense({0}, {1}, {2}, {3})", licenseId, wrapper.IsTree, new XpoXmlValue(changesXml), new XpoXmlValue(expandedIds));

                return contractPaymentSchedule;
            });

            return gridQueryable;
        }

        /// <summary>
        /// Get all UnlicensedInstallsRelatedLicenses for an application
        /// </summary>
        public IEnumerable<UnlicensedInstallsRelatedLicenseListModel> GetUnlicensedInstallsRelatedLicenses(int applicationId)
        {
            return Session.Query<UnlicensedInstallsRelatedLicenseListModel>().Where(m => m.SoftwareTitleID == applicationId);
        }

        /// <summary>
        /// Get all GetUnlicensedAccessRelatedLicenses for an application
        /// </summary>
        public IEnumerable<UnlicensedAccessRelatedLicenseListModel> GetUnlicensedAccessRelatedLicenses(int applicationId)
        {
            return Session.Query<UnlicensedAccessRelatedLicenseListModel>().Where(m => m.SoftwareTitleID == applicationId);
        }

        /// <summary>
        /// Get all licenses in breach
        /// </summary>
        public IEnumerable<LicenseListModel> GetAllLicensesInBreach()
        {
            Session.OverrideTableName<LicenseListModel>("List_LicensesInBreach");

            return Session.QueryCustom<LicenseListModel>(() => CustomPropertyHelper.GetAllCustomPropertiesInfoForObject((int)CustomPropertyType.SoftwareLicense));
        }

        /// <summary>
        /// Get Software License Definition
        /// </summary>
        /// <param name="softwareLicenseDefinitionID">Software license definition ID</param>
        /// <returns>Software License Definition</returns>
        public SoftwareLicenseDefinition GetSoftwareLicenseDefinition(int softwareLicenseDefinitionID)
        {
            return DatabaseLayer.SoftwareLicenseDefinition.GetByID(softwareLicenseDefinitionID);
        }

        /// <summary>
        /// Find software title for recognition ID
        /// </summary>
        /// <param name="recognitionID">Recognition ID</param>
        /// <returns>SoftwareTitle</returns>
        public SoftwareTitle GetSoftwareTitle(string recognitionID)
        {
            return DatabaseLayer.Procedures.SoftwareTitleGetBySoftwareRecognitionID(recognitionID);
        }

        /// <summary>
        /// Get license type by resource name
        /// </summary>
        /// <param name="softwareLicenseTypeResourceName">Software license type resource name</param>
        /// <returns>License Type</returns>
        public SoftwareLicenseType GetSoftwareLicenseTypeByResourceName(string softwareLicenseTypeResourceName)
        {
            return DatabaseLayer.SoftwareLicenseType.GetByTypeResourceName(softwareLicenseTypeResourceName);
        }

        /// <summary>
        /// Get Software License Groups
        /// </summary>
        public IEnumerable<LicensesGroupModel> GetRelatedGroups(int? licenseId, ListChanges<string, LicenseEnterpriseAssignmentEditModel> changes, int? groupLevel, int? groupExId)
        {
            // Group assignments are bound only when GridQueryable invokes the callback, as with
            // the other tree grids.
            var gridQueryable = new GridQueryable<LicensesGroupModel>(Session.Query<LicensesGroupModel>(), (wrapper, enterpriseConsumption) =>
            {
                // the expandend ids are tuples (recordType, parentId) we need to transform them before passing
                var expandedIds = Conversion.ToXml(((wrapper.ExpandedIds != null) ? wrapper.ExpandedIds.Cast<string>() : new List<string>()));
                var changesXml = (changes ?? new ListChanges<string, LicenseEnterpriseAssignmentEditModel>()).ToXml();
                // Unlike the consumption grids, the tree flag goes in as 1 or 0, and groupExId and
                // groupLevel sit between it and the XML values, filling placeholders {0} to {5} in
                // that order.
                Session.OverrideTableName<LicensesGroupModel>("dbo.Grid_LicenseGroupAssignments({0}, {1}, {2}, {3}, {4}, {5})", licenseId, wrapper.IsTree ? 1 : 0, groupExId, groupLevel, new XpoXmlValue(changesXml), new XpoXmlValue(expandedIds));

                return enterpriseConsumption;
            });

            return gridQueryable;
        }

        #region Refresh Grid
        /// <summary>
        /// Get the License Expiry Grid Details.
        /// </summary>
        public IEnumerable<LicenseExpiryListModel> GetLicensesAndMaintenanceExpiry(int thresholdval)
        {
            // The threshold is the function's only argument; no pending changes are involved.
            Session.OverrideTableName<LicenseExpiryListModel>("Grid_LicenseAndMaintenanceExpiry({0})", thresholdval);

            return Session.Query<LicenseExpiryListModel>();
        }

        public IEnumerable<LicenseAllocationListModel> GetLicensesAllocationAndExemption(FilterKeyValueSetCollection softwareFilter = null)
        {
            // The pre-SQL declares @Keys and fills it from TableLicenseAllocationInstallations
            // with placeholders {0} to {3}, and the post-SQL appends OPTION (RECOMPILE); both are
            // set before the table override below.
            Session.OverridePrePostSql<LicenseAllocationListModel>(GetLicenseAllocationPreSql("{0}, {1}, {2}, {3}"), GetLicenseAllocationPostSql());

            // Without a filter, or with an empty one, the four key arguments are all null; with a
            // filter, the first argument is still null and the next three carry license, product
            // and application license ids, matching the four pre-SQL placeholders.
            if (softwareFilter != null && softwareFilter.Any())
            {
                // Each key is a one-letter type code followed by an integer id, e.g. 'A15' gives
                // type 'A' and id 15; int.Parse throws if the rest is not a number, and an empty
                // key throws on Key[0].
                var filterItems = softwareFilter.Select(val => new { Type = val.Key[0], ID = new OperandValue(int.Parse(val.Key.Substring(1))) });

                // Microsoft CALs are shown as application licenes and products.
                // When filtering the data at the server level, filter exactly what is displayed and not let the server dictate the filter.
                // For example, if license or product is filtered, don't include the Application license alloations in the model.
                Session.OverrideTableName<LicenseAllocationListModel>("Grid_LicenseAllocationListModel(@Keys)",
                    null,
                    string.Join(" ", filterItems.Where(val => val.Type == 'A').Select(val => val.ID)),    // Licenses
                    string.Join(" ", filterItems.Where(val => val.Type == 'P').Select(val => val.ID)),    // Products
                    string.Join(" ", filterItems.Where(val => val.Type == 'L').Select(val => val.ID)));   // Application license
            }
            else
            {
                // Every key argument is null here, so the installations function runs with no
                // filter.
                Session.OverrideTableName<LicenseAllocationListModel>("Grid_LicenseAllocationListModel(@Keys)", 
                    null,
                    null,
                    null,
                    null);
            }


            return Session.Query<LicenseAllocationListModel>();
        }

        public ProcessLicenseAllocationResult CalculateAllocationChanges(ProcessLicenseAllocationInstallationModel allocationModel)
        {
            var result = new ProcessLicenseAllocationResult(allocationModel);

            // With no keys nothing is queried, and the result holds only what its constructor
            // takes from the model.
            if (allocationModel.Keys.Any())
            {
                // @Keys is filled from the key list through the first function argument; when
                // @KeysForLicense is filled, the same function gets the target license id as its
                // fourth argument.
                Session.OverridePrePostSql<ProcessLicenseAllocationChanges>(
                    GetLicenseAllocationPreSql(allocationModel, "{0}, NULL, NULL, NULL", "NULL, NULL, NULL, {1}"),
                    GetLicenseAllocationPostSql());
                // Placeholders {1} to {4} take the target license id, allocation type, exemption
                // reason and action name from ProcessAllocationExtractParameters; {0}, the key
                // list, is used only by the pre-SQL.
                Session.OverrideTableName<ProcessLicenseAllocationChanges>("dbo.TableLicenseAllocationInstallationsChanges(@Keys, @KeysForLicense, {1}, {2}, {3}, {4})", ProcessAllocationExtractParameters(allocationModel));

                // Query will return the affected entitlement transactions
                var allEntitlementTransactiosChanged = Session.Query<ProcessLicenseAllocationChanges>().ToList();
                // The result is updated from the fully materialised list of changed rows.
                result.UpdateFromChanges(allEntitlementTransactiosChanged);
            }

            return result;
        }

        /// <summary>
        /// Runs the allocation for real through the procedure and returns the affected entitlement
        /// transactions in the same result shape as CalculateAllocationChanges.
        /// </summary>
        public ProcessLicenseAllocationResult ProcessAllocations(ProcessLicenseAllocationInstallationModel allocationModel)
        {
            var result = new ProcessLicenseAllocationResult(allocationModel);

            // Here the pre-SQL and an EXEC of the procedure are sent as one batch, so no OPTION
            // (RECOMPILE) suffix is added; the procedure's result set becomes the change list.
            // With no keys nothing runs.
            if (allocationModel.Keys.Any())
            {
                // Query will return the affected entitlement transactions
                var allEntitlementTransactiosChanged = Session.GetObjectsFromQuery<ProcessLicenseAllocationChanges>(
                    GetLicenseAllocationPreSql(allocationModel, "{0}, NULL, NULL, NULL", "NULL, NULL, NULL, {1}") +
                    "EXEC dbo.ProcessAllocations @Keys, @KeysForLicense, {1}, {2}, {3}, {4}",
                    ProcessAllocationExtractParameters(allocationModel));
                result.UpdateFromChanges(allEntitlementTransactiosChanged);
            }

            return result;
        }

        /// <summary>
        /// keysParameters is inserted as the installations function's argument list, e.g. '{0},
        /// NULL, NULL, NULL', leaving its own placeholders for the later parameter formatting; the
        /// trailing line break separates this from the statement that follows.
        /// </summary>
        private String GetLicenseAllocationPreSql(string keysParameters)
        {
            var preSql = string.Format("DECLARE @Keys LicenseAllocationInstallationsTableType;" +
                                           "INSERT INTO @Keys SELECT * FROM TableLicenseAllocationInstallations({0});\r\n", keysParameters);

            return preSql;
        }

        private string GetLicenseAllocationPreSql(ProcessLicenseAllocationInstallationModel allocationModel, string keysParameters, string keysForLicenseParameters)
        {
            var preSql = GetLicenseAllocationPreSql(keysParameters);
            // @KeysForLicense is declared in every case, so the later function or EXEC can always
            // reference it.
            preSql += "DECLARE @KeysForLicense LicenseAllocationInstallationsTableType;";
            // It is filled only for an allocation or exemption that names a target license; in all
            // other cases it stays empty.
            if (allocationModel.ProcessAction == ProcessLicenseAllocationAction.DoAllocation || allocationModel.ProcessAction == ProcessLicenseAllocationAction.DoExemption)
            {
                if (allocationModel.AllocateToLicenseID.HasValue)
                {
                    preSql += string.Format("INSERT INTO @KeysForLicense SELECT * FROM TableLicenseAllocationInstallations({0});", keysForLicenseParameters);
                }
            }
            return preSql + "\r\n";
        }

        /// <summary>
        /// Appended after the query so SQL Server recompiles the plan for each call's key set.
        /// </summary>
        private string GetLicenseAllocationPostSql()
        {
            return "OPTION (RECOMPILE)";
        }

        /// <summary>
        /// Each value is non-null only for the actions that use it: allocation type for
        /// DoAllocation, exemption reason for DoExemption, and target license for either of them in
        /// AllocateToAnotherLicense mode.
        /// </summary>
        private object[] ProcessAllocationExtractParameters(ProcessLicenseAllocationInstallationModel allocationModel)
        {
            int? allocationType = null;
            if (allocationModel.ProcessAction == ProcessLicenseAllocationAction.DoAllocation)
            {
                allocationType = (int)allocationModel.AllocationType;
            }

            int? exemptionReasonId = null;
            if (allocationModel.ProcessAction == ProcessLicenseAllocationAction.DoExemption)
            {
                exemptionReasonId = allocationModel.SoftwareLicenseExemptionReasonID;
            }

            int? allocationToLicenseID = null;
            if (allocationModel.ProcessAction == ProcessLicenseAllocationAction.DoAllocation || allocationModel.ProcessAction == ProcessLicenseAllocationAction.DoExemption)
            {
                // A target license id on the model is passed only in AllocateToAnotherLicense
                // mode; in any other mode it is null even when AllocateToLicenseID has a value.
                allocationToLicenseID = allocationModel.AllocationMode == ProcessLicenseAllocationMode.AllocateToAnotherLicense ? allocationModel.AllocateToLicenseID : null;
            }

            // Order matters: index 0 is the key list for the pre-SQL, and indexes 1 to 4 fill
            // placeholders {1} to {4}; the action is passed as its enum name string.
            return new object[]
            {
                // keys
                MultiEditHelper.FormatListOfIDs(allocationModel.Keys.ToArray()),
                // allocateToLicenseID
                allocationToLicenseID,
                // allocationType
                allocationType,
                // exemptionReasonId
                exemptionReasonId,
                // actionToDo
                allocationModel.ProcessAction.ToString()
            };
        }

        /// <summary>
        /// Prepare License Renewal model
        /// </summary>
        public LicensePartialRenewalModel GetLicenseForRenewal(int licenseId, int[] purchaseOrderDetailIDs)
        {
            // Starts from an empty model, which is also what the caller receives when the license
            // does not exist.
            var licenseRenewalModel = new LicensePartialRenewalModel();
            var sourceLicense = DatabaseLayer.SoftwareLicense.GetByID(licenseId);

            // A missing license yields the empty model rather than an error, with no purchases
            // loaded.
            if (sourceLicense == null) { return licenseRenewalModel; }

            licenseRenewalModel.SoftwareLicenseId = sourceLicense.SoftwareLicenseID;
            licenseRenewalModel.LicenseName = sourceLicense.Name;
            licenseRenewalModel.AllowMaintenanceToExpireOnFromLicense = sourceLicense.AllowMaintenanceToExpire;
            licenseRenewalModel.Purchases = GetPurchasesForPartialRenwal(licenseId);

            // PartialRenewalLogic works on the model in place, setting initial transfer quantities
            // for the chosen purchase order details.
            var renewalEngine = new PartialRenewalLogic(licenseRenewalModel);
            renewalEngine.SetInitialTransferQuantityForPurchases(purchaseOrderDetailIDs);

            // ExpiringMaintenanceCount sums Maintained over the chosen purchases only, e.g. chosen
            // purchases with 3 and 5 give 8; a null or empty selection leaves it unset.
            if (purchaseOrderDetailIDs != null && purchaseOrderDetailIDs.Any())
            {
                licenseRenewalModel.ExpiringMaintenanceCount = licenseRenewalModel.Purchases.Where(p => purchaseOrderDetailIDs.Contains(p.PurchaseOrderDetailID)).Sum(p => p.Maintained);
            }

            return licenseRenewalModel;
        }

        private IList<LicensePartialRenewalPurchaseListModel> GetPurchasesForPartialRenwal(int softwareLicenseId)
        {
            return Session.Query<LicensePartialRenewalPurchaseListModel>().Where(l => l.SoftwareLicenseID == softwareLicenseId).ToList();
        }

        /// <summary>
        /// Get License Recommendation for partial renewal.
        /// </summary>
        /// <param name="licenseId">License ID</param>
        /// <param name="purchaseOrderDetailIDs">Purchase order detail ids (purchase transactions)</param>
        /// <returns>license recommendation</returns>
        public IEnumerable<CandidateLicenseListModel> GetLicenseRecommendationsToMoveMaintenance(int licenseId, int[] purchaseOrderDetailIDs)
        {
            // The move-maintenance logic ranks candidate licenses for the given purchases,
            // excluding nothing here beyond what it returns.
            var moveMaintenanceLogic = new MoveMaintenanceLogic(DatabaseLayer);
            var candidatelicenses = moveMaintenanceLogic.GetRecommendedLicenseToMoveMaintenance(purchaseOrderDetailIDs, licenseId);

            // Candidates keep the order the logic returns, with Priority 1 for the first, 2 for
            // the second and so on; MatchStrength is the same constant for every candidate.
            var candidateList = candidatelicenses.Select((c, index) => new CandidateLicenseListModel
            {
                Priority = index + 1,
                SoftwareLicenseID = c.SoftwareLicenseID,
                LicenseName = c.Name,
                Purchased = c.SoftwareLicensePurchased,
                LicenseNameMatched = c.LicenseNameMatched,
                PrimaryApplicationMatched = c.PrimaryApplicationMatched,
                MaintenanceSettingsMatched = c.MaintenanceSettingsMatched,
                EnterpriseGroupMatched = c.EnterpriseGroupMatched,
                MatchStrength = (int)MatchStrengthType.ExactNameMatchAndSameVersionEdition
            }).ToList();

            // fill allowed maintenance to expire below
            foreach (var candidate in candidateList)
            {
                // One extra database read per candidate fills AllowMaintenanceToExpire; a
                // candidate whose license is not found keeps the default value.
                var softwareLicense = DatabaseLayer.SoftwareLicense.GetByID(candidate.SoftwareLicenseID);
                if (softwareLicense != null)
                {
                    candidate.AllowMaintenanceToExpire = softwareLicense.AllowMaintenanceToExpire;
                }
            }

            return candidateList;
        }

        /// <summary>
        /// Moves entitlements from the source license to an existing or newly cloned target, saves
        /// the maintenance settings, reruns the update engine for both licenses, and fills the
        /// refresh keys; it returns true whenever it completes without throwing.
        /// </summary>
        public bool ProcessLicensePartialRenewal(LicensePartialRenewalModel model)
        {
            int transferToLicenseId;
            var sourceLicenseId = model.SoftwareLicenseId;

            // A positive target id transfers into that existing license; otherwise a copy of the
            // source is saved as a new license.
            if (model.TransferToLicenseId > 0)
            {
                // In transfer existing license
                transferToLicenseId = model.TransferToLicenseId;
            }
            else
            {
                // creatye new license and transfer entitlements to it
                var license = GetLicenseForEdit(model.SoftwareLicenseId);
                // Applications and contracts are read without pending changes and added as new
                // rows on the clone.
                var applications = GetApplications(model.SoftwareLicenseId, null);
                var contracts = GetContractsAndRelatedPaymentSchedules(model.SoftwareLicenseId, null);
                // Clearing the id makes SaveLicense store a new license, and extra entitlements
                // are zeroed so the copy does not carry the source's extra count.
                license.SoftwareLicenseID = 0;
                license.Name = model.TransferToNewLicenseName;
                license.Compliance.EntitlementConsumptionSection.ExtraEntitlements = 0;
                license.Applications.Added.AddRange(applications);
                license.Contracts.Added.AddRange(contracts);

                // SaveLicense also runs both alert procedures for the new license; its id is read
                // back from the model just after.
                SaveLicense(license);
                transferToLicenseId = license.SoftwareLicenseID;
            }

            // Transfer entitlements from purchases
            model.Purchases = GetPurchasesForPartialRenewalWithUserChanges(model);
            // Purchases are reloaded from the database with only the user's transfer quantities
            // applied.
            var purchaseTransferList = new List<PurchaseProcessingLogic.EntitlementTransactionTransfer>();

            // Only nonzero quantities are transferred; negative values are passed on as they are.
            foreach (var p in model.Purchases.Where(t => t.TransferQuantity != 0))
            {
                purchaseTransferList.Add(new PurchaseProcessingLogic.EntitlementTransactionTransfer { PurchaseOrderDetailID = p.PurchaseOrderDetailID, TransferQuantity = p.TransferQuantity });
            }

            var engine = new PurchaseProcessingLogic(DatabaseLayer);
            engine.TransferEntitlements(model.SoftwareLicenseId, transferToLicenseId, purchaseTransferList);

            // modify license update settings
            var sourceLicense = DatabaseLayer.SoftwareLicense.GetByID(sourceLicenseId);
            // Both licenses are read after the transfer; each takes its own
            // AllowMaintenanceToExpire from the model, and both have automatic use-right updates
            // switched off.
            var targetLicense = DatabaseLayer.SoftwareLicense.GetByID(transferToLicenseId);

            targetLicense.AllowMaintenanceToExpire = model.AllowMaintenanceToExpireOnToLicense;
            sourceLicense.AllowMaintenanceToExpire = model.AllowMaintenanceToExpireOnFromLicense;
            targetLicense.UseRightsAutoUpdated = false;
            sourceLicense.UseRightsAutoUpdated = false;

            // The target is saved before the source, and both saves come before the update engine
            // runs.
            DatabaseLayer.SoftwareLicense.Save(targetLicense);
            DatabaseLayer.SoftwareLicense.Save(sourceLicense);

            // recalulate update.
            var updateEngine = new LicenseUpdateEngine(DatabaseLayer);
            // The engine runs for the target first, then for the source, after both saves so that
            // it works from the new settings.
            updateEngine.ExecuteForLicense(transferToLicenseId);
            updateEngine.ExecuteForLicense(sourceLicenseId);

            // For a newly created target only, non-conflicted proposals in Added status are
            // accepted; the two other id arrays passed to Accept are empty.
            if (model.TransferToLicenseId == 0)
            {
                // for new license accept all conflict free update proposals from engine
                var lus = DatabaseLayer.SoftwareLicenseUseRightProposal.GetAllBySoftwareLicenseID(targetLicense.SoftwareLicenseID);
                var acceptIds = lus.Where(p => !p.Conflicted && p.SoftwareLicenseProposalStatusID == (int)SoftwareLicenseProposalType.Added)
                    .Select(p => p.SoftwareLicenseUseRightProposalID).ToArray();
                updateEngine.Accept(acceptIds, new int[0], new int[0]);
            }

            // fill affected license and grid keys
            // Refresh the grid keys - license is sum of both
            model.TransferToLicenseId = targetLicense.SoftwareLicenseID;
            model.TransferToExistingLicenseName = targetLicense.Name;
            FillAffectedGridKeysForPartialRefresh(model);
            return true;
        }

        /// <summary>
        /// Builds the license ids and expiry grid keys the UI refreshes after a renewal.
        /// </summary>
        private void FillAffectedGridKeysForPartialRefresh(LicensePartialRenewalModel model)
        {
            // Grid UI uses id-PurchaseOrderDetailID to reference an expiry grid, that also follows when there are no transactions for the license-purchase transaction cell
            // Consumption will not change, so we only refresh license grid and expiry grid
            var expiryGridKeyFormat = "{0}-{1}";
            // Both license ids are reported so that the license grid refreshes both rows.
            model.AffectedSoftwareLicenseIdsAfterRenewal = new int[] { model.TransferToLicenseId, model.SoftwareLicenseId };

            // Each license can have cell with transactionId of 0, so this generates the ids of those cells
            model.AffectedExpiryGridKeysAfterRenewal = Session.Query<EntitlementTransaction>().Where(e => model.AffectedSoftwareLicenseIdsAfterRenewal.Contains(e.SoftwareLicenseID)).Select(e => string.Format(expiryGridKeyFormat, e.SoftwareLicenseID, e.PurchaseOrderDetailID)).ToList();
            // Keys are 'licenseId-purchaseOrderDetailId'; each license also gets a '-0' key for
            // its cell without a transaction, e.g. '42-0', and transferred purchases add
            // source-license keys, so the list may contain duplicates.
            model.AffectedExpiryGridKeysAfterRenewal.Add(string.Format(expiryGridKeyFormat, model.TransferToLicenseId, 0));
            model.AffectedExpiryGridKeysAfterRenewal.Add(string.Format(expiryGridKeyFormat, model.SoftwareLicenseId, 0));

            // Add transferred entitlements part
            model.AffectedExpiryGridKeysAfterRenewal.AddRange(model.Purchases.Where(t => t.TransferQuantity != 0).Select(p => string.Format(expiryGridKeyFormat, model.SoftwareLicenseId, p.PurchaseOrderDetailID)).ToList());
        }

        /// <summary>
        /// Recalculate transfer quantities
        /// </summary>
        public LicensePartialRenewalModel RecalculateTransferQuantities(LicensePartialRenewalModel model)
        {
            // set the changed transfer quantity for purchases
            model.Purchases = GetPurchasesForPartialRenewalWithUserChanges(model);

            // recalculate transfer quantities
            var renewalEngine = new PartialRenewalLogic(model);
            // The engine rewrites the purchases' transfer quantities in place on this model, which
            // is then returned.
            renewalEngine.RecalculateTransferQuantityForPurchasesHistoricalAndSoftwareOnlyPurchases();

            return model;
        }

        /// <summary>
        /// Reloads the license's purchases and overlays the user's TransferQuantity by detail id; a
        /// change whose id is not on the license is ignored, and purchases without a change keep
        /// the loaded quantity.
        /// </summary>
        private IList<LicensePartialRenewalPurchaseListModel> GetPurchasesForPartialRenewalWithUserChanges(LicensePartialRenewalModel userChanges)
        {
            var purchases = GetPurchasesForPartialRenwal(userChanges.SoftwareLicenseId);
            var purchDictionary = purchases.ToDictionary(key => key.PurchaseOrderDetailID);

            // Set the userchanges
            foreach (var change in userChanges.Purchases)
            {
                // ToDictionary above throws if the query returns two rows with the same detail id.
                if (purchDictionary.ContainsKey(change.PurchaseOrderDetailID))
                {
                    purchDictionary[change.PurchaseOrderDetailID].TransferQuantity = change.TransferQuantity;
                }
            }

            return purchases;
        }
        #endregion

        #region License Assignment Reason Analysis
        /// <summary>
        /// Analyse reasons for license(s) being assigned or unassigned to a device.
        /// </summary>
        public IEnumerable<DeviceLicenseAssignmentReasonModel> GetDeviceLicenseAssignmentAnalysis(int computerId)
        {
            // The function is chosen inside the GridQueryable callback with the computer id as its
            // single argument.
            var gridQueryable = new GridQueryable<DeviceLicenseAssignmentReasonModel>(Session.Query<DeviceLicenseAssignmentReasonModel>(), (wrapper, queryable) =>
            {
                var expandedIds = Conversion.ToXml((wrapper.ExpandedIds != null) ? wrapper.ExpandedIds.Cast<string>() : new List<string>());
                Session.OverrideTableName<DeviceLicenseAssignmentReasonModel>("dbo.DeviceLicenseAssignmentReasons({0})", computerId);

                return queryable;
            });

            return gridQueryable;
        }

        /// <summary>
        /// Analyse reasons for license(s) being assigned or unassigned to a user.
        /// </summary>
        public IEnumerable<UserLicenseAssignmentReasonModel> GetUserLicenseAssignmentAnalysis(int userId)
        {
            var gridQueryable = new GridQueryable<UserLicenseAssignmentReasonModel>(Session.Query<UserLicenseAssignmentReasonModel>(), (wrapper, queryable) =>
            {
                var expandedIds = Conversion.ToXml((wrapper.ExpandedIds != null) ? wrapper.ExpandedIds.Cast<string>() : new List<string>());
                Session.OverrideTableName<UserLicenseAssignmentReasonModel>("dbo.UserLicenseAssignmentReasons({0})", userId);

                return queryable;
            });

            return gridQueryable;
        }

        /// <summary>
        /// Analyse reasons for license(s) being assigned or unassigned to another license.
        /// </summary>
        public IEnumerable<LicenseAssignmentReasonModel> GetLicenseAssignmentAnalysis(int licenseId)
        {
            var gridQueryable = new GridQueryable<LicenseAssignmentReasonModel>(Session.Query<LicenseAssignmentReasonModel>(), (wrapper, queryable) =>
            {
                var expandedIds = Conversion.ToXml((wrapper.ExpandedIds != null) ? wrapper.ExpandedIds.Cast<string>() : new List<string>());
                Session.OverrideTableName<LicenseAssignmentReasonModel>("dbo.LicenseAssignmentReasons({0})", licenseId);

                return queryable;
            });

            return gridQueryable;
        }
        #endregion

        public IEnumerable<LicenseSearchModel> SearchForLicenses(string searchText, int? licTypeId)
        {
            // A null or 0 type means all license types; any other value filters on Type.
            var query = licTypeId == null || licTypeId.Value == 0 ? Session.Query<LicenseSearchModel>() : Session.Query<LicenseSearchModel>().Where(x => x.Type == licTypeId.Value);
            return new SearchQueryable<LicenseSearchModel>(query, searchText);
        }

        public IEnumerable<LicenseSearchModel> SearchLicensesForUsers(string searchText, int? licTypeId)
        {
            // Restricted to license types that allow user allocations.
            var query = SearchForLicensesFiltered(licTypeId, false);
            return new SearchQueryable<LicenseSearchModel>(query, searchText);
        }

        public IEnumerable<LicenseSearchModel> SearchLicensesForDevices(string searchText, int? licTypeId)
        {
            var query = SearchForLicensesFiltered(licTypeId, true);
            return new SearchQueryable<LicenseSearchModel>(query, searchText);
        }

        public IEnumerable<LicenseSearchModel> SearchForOneExcludingCurrentLicense(string searchText, int currentLicenseId)
        {
            // Excludes only the current license; all types are searchable.
            var query = Session.Query<LicenseSearchModel>().Where(x => x.SoftwareLicenseID != currentLicenseId);
            return new SearchQueryable<LicenseSearchModel>(query, searchText);
        }

        public IEnumerable<AssetsLicensesListModel> SearchLicensesForAssets(string searchText)
        {
            var query = new SearchQueryable<AssetsLicensesListModel>(Session.Query<AssetsLicensesListModel>(), searchText);
            return query;
        }

        /// <summary>
        /// searchParam such as '"3, 7,x"' has its quotes trimmed and is split on commas; 'x' parses
        /// to 0 and is dropped, giving [3, 7].
        /// </summary>
        public IEnumerable<LicenseSearchModel> SearchForManyByTypes(string searchText, string searchParam)
        {
            // Extract the licence types ids from the string given as query argument.
            var licTypeKeys = !string.IsNullOrEmpty(searchParam)
                                ? searchParam.Trim('"').Split(',').Select(s => { int intOut; if (!int.TryParse(s.Trim(), out intOut)) intOut = 0; return intOut; }).Where(x => 0 != x).ToArray()
                                : new int[] { };

            IQueryable<LicenseSearchModel> searchQueryable = null;
            // One id uses equality, several use Contains, and none applies no type filter, so an
            // all-invalid parameter searches every license.
            if (1 == licTypeKeys.Length)
            {
                // The expression: x => x.Type == key.
                searchQueryable = Session.Query<LicenseSearchModel>().Where(x => x.Type == licTypeKeys[0]);
            }
            else if (1 < licTypeKeys.Length)
            {
                // The expression: x => key.Contains(x.Type).
                searchQueryable = Session.Query<LicenseSearchModel>().Where(x => licTypeKeys.Contains(x.Type));
            }
            else
            {
                searchQueryable = Session.Query<LicenseSearchModel>();
            }

            return new SearchQueryable<LicenseSearchModel>(searchQueryable, searchText);
        }

        public LicenseListModel SearchLicenseForId(int licenseId)
        {
            // Returns null when no license has this id.
            var result = Session.Query<LicenseListModel>().Where(license => license.SoftwareLicenseID == licenseId).FirstOrDefault();
            return result;
        }

        public IEnumerable<LicenseSearchModel> SearchLicensesForAllocations(string searchText, IEnumerable<int> keys, bool onlyRecommended)
        {
            // Only with onlyRecommended does the source become the recommended-licenses function
            // over @Keys built from keys, with null keys treated as empty; otherwise the plain
            // license search is used.
            if (onlyRecommended)
            {
                Session.OverridePrePostSql<LicenseSearchModel>(
                    GetLicenseAllocationPreSql("{0}, NULL, NULL, NULL"),
                    GetLicenseAllocationPostSql());
                Session.OverrideTableName<LicenseSearchModel>("TableLicenseAllocationRecommendedLicenses(@Keys)", MultiEditHelper.FormatListOfIDs((keys ?? Enumerable.Empty<int>()).ToArray()));
            }
            // The override set above, if any, applies to this query because it is for the same
            // model type.
            return new SearchQueryable<LicenseSearchModel>(Session.Query<LicenseSearchModel>(), searchText);
        }

        /// <summary>
        /// Search for software targets
        /// </summary>
        /// <param name="searchText"></param>
        /// <param name="includeProducts"></param>
        /// <param name="includeApplications"></param>
        /// <param name="includeLicenses"></param>
        public LicenseSoftwareTargets SearchForSoftwareTargets(string searchText, bool includeApplications = true, bool includeProducts = true, bool includeLicenses = true, bool includeUnlicensed = false)
        {
            // Up to 100 rows are requested through @RowCount, and the output counts are compared
            // with the same limit below.
            const int maximumNumberOfItems = 100;
            SprocParameter numberOfApplicationsParameter = new SprocParameter("@NumApplications") { DbType = DBColumnType.Int32, Direction = SprocParameterDirection.Output };
            SprocParameter numberOfProductsParameter = new SprocParameter("@NumProducts") { DbType = DBColumnType.Int32, Direction = SprocParameterDirection.Output };
            SprocParameter numberOfLicensesParameter = new SprocParameter("@NumLicenses") { DbType = DBColumnType.Int32, Direction = SprocParameterDirection.Output };

            ICollection<LicenseSoftwareTarget> searchResults = Session.GetObjectsFromSprocParametrized<LicenseSoftwareTarget>(
                "SearchForSoftwareTarget",
                new SprocParameter("@SearchText", searchText),
                new SprocParameter("@RowCount", maximumNumberOfItems), // speed
                new SprocParameter("@IncludeApplications", includeApplications),
                new SprocParameter("@IncludeProducts", includeProducts),
                new SprocParameter("@IncludeLicenses", includeLicenses),
                new SprocParameter("@IncludeUnlicensed", includeUnlicensed),
                numberOfApplicationsParameter,
                numberOfProductsParameter,
                numberOfLicensesParameter);

            // An output value that is not an Int32, such as a database null, becomes 0.
            var result = new LicenseSoftwareTargets()
            {
                NumberOfApplications = (numberOfApplicationsParameter.Value as Int32?).GetValueOrDefault(),
                NumberOfProducts = (numberOfProductsParameter.Value as Int32?).GetValueOrDefault(),
                NumberOfLicenses = (numberOfLicensesParameter.Value as Int32?).GetValueOrDefault(),
                MaximumNumberOfItems = maximumNumberOfItems
            };

            // Counts are added only for included categories, and unlicensed items are not counted;
            // e.g. 60 applications and 50 products with licenses excluded give 110.
            int numberOfItemsFound =
                (includeApplications ? result.NumberOfApplications : 0) +
                (includeProducts ? result.NumberOfProducts : 0) +
                (includeLicenses ? result.NumberOfLicenses : 0);

            // Over the limit, as 110 is, no targets are returned and TooMany is set; at exactly
            // 100 the results are kept.
            bool tooMany = (numberOfItemsFound > maximumNumberOfItems);

            if (!tooMany)
            {
                result.SoftwareTargets = searchResults;
            }
            else
            {
                result.SoftwareTargets = Enumerable.Empty<LicenseSoftwareTarget>();
            }
            result.TooMany = tooMany;

            return result;
        }

        public IEnumerable<PublisherComplianceListModel> GetPublisherComplianceSummary(int? groupType = null, IEnumerable<string> groups = null)
        {
            // A null group type defaults to the second dashboard level; groups feed the @Groups
            // parameter.
            Session.SetGroupFilterTableFunction<PublisherComplianceListModel>("Grid_PublisherComplianceListModel({0}, @Groups)", groups, groupType ?? (int)DashboardGroupLevelType.SecondLevel);
            return Session.Query<PublisherComplianceListModel>();
        }

        public IEnumerable<ProductComplianceListModel> GetProductComplianceSummary(int? groupType = null, IEnumerable<string> groups = null)
        {
            Session.SetGroupFilterTableFunction<ProductComplianceListModel>("Grid_ProductComplianceListModel({0}, @Groups)", groups, groupType ?? (int)DashboardGroupLevelType.SecondLevel);
            return Session.Query<ProductComplianceListModel>();
        }

        public IEnumerable<LicenseComplianceListModel> GetLicenseComplianceSummary(int? groupType = null, IEnumerable<string> groups = null)
        {
            Session.SetGroupFilterTableFunction<LicenseComplianceListModel>("Grid_LicenseComplianceListModel({0}, @Groups)", groups, groupType ?? (int)DashboardGroupLevelType.SecondLevel);
            return Session.Query<LicenseComplianceListModel>();
        }

        public IEnumerable<LicenseUpdatesListModel> GetAllLicenseUpdates(bool showIgnoredChanges, bool showAcceptedChanges)
        {

            // Both flags go to the function in order: ignored changes first, accepted changes
            // second.
            Session.OverrideTableName<LicenseUpdatesListModel>("Grid_LicenseUpdatesListModel({0},{1})", showIgnoredChanges, showAcceptedChanges);

            return Session.Query<LicenseUpdatesListModel>();
        }

        /// <summary>
        /// Sorts each proposal id into one of three lists, then makes a single accept call through
        /// the legacy core with the use rights, titles and type changes.
        /// </summary>
        public void AcceptUpdates(string[] ids)
        {
            var complianceCore = CreateLegacyLogic();
            List<int> acceptTitles = new List<int>();
            List<int> acceptUseRights = new List<int>();
            List<int> rejectTypeChanges = new List<int>();

            // Each id is 'Type_licenseId_...', e.g. 'UseRight_12_5_30' targets use right name 5
            // and product 30 of license 12; int.Parse throws when the license part is missing or
            // not a number.
            foreach (var id in ids)
            {
                // get the constituent keys out of the proposal id
                var idParts = id.Split('_');

                // all types uses first param as licenseID
                int licenseID = int.Parse(idParts[1]);
                LicenseUpdateType proposalType;
                // An unknown type name becomes None, which reaches the default case and throws.
                if (!Enum.TryParse(idParts[0], out proposalType))
                {
                    proposalType = LicenseUpdateType.None;
                }

                // add the update to the list appropriate to the type
                switch (proposalType)
                {
                    case LicenseUpdateType.Title:
                        var titleProps = DatabaseLayer.SoftwareTitleLicenseProposal.GetAllBySoftwareLicenseID(licenseID)
                            .Where(prop => prop.SoftwareTitleID == int.Parse(idParts[2]));
                        // A title proposal is queued only when exactly one proposal matches the
                        // license and title; zero or several matches are skipped without an error.
                        if (titleProps.Count() == 1)
                        {
                            acceptTitles.Add(titleProps.Single().SoftwareTitleLicenseProposalID);
                        }
                        break;
                    case LicenseUpdateType.LicenseType:
                        // Type change proposals are taken for the whole license, only when there
                        // is exactly one, and go into the third array of the accept call.
                        var typeProps = DatabaseLayer.SoftwareLicenseTypeChangeProposal.GetAllBySoftwareLicenseID(licenseID);
                        if (typeProps.Count == 1)
                        {
                            rejectTypeChanges.Add(typeProps.Single().SoftwareLicenseTypeChangeProposalID);
                        }
                        break;
                    case LicenseUpdateType.UseRight:
                        // Matches the use right name id and either a proposal with no product or
                        // one whose product equals the fourth id part; again only a single match
                        // is queued.
                        var proposals = DatabaseLayer.SoftwareLicenseUseRightProposal.GetAllBySoftwareLicenseID(licenseID)
                            .Where(urp => urp.SoftwareLicenseUseRightNameID == int.Parse(idParts[2]) && (urp.IsSoftwareTitleProductIDNull || urp.SoftwareTitleProductID == int.Parse(idParts[3])));
                        if (proposals.Count() == 1)
                        {
                            acceptUseRights.Add(proposals.Single().SoftwareLicenseUseRightProposalID);
                        }
                        break;
                    default:
                        // Any other type, including None from a failed parse, stops the whole
                        // batch before the accept call, so no proposal from that batch is
                        // accepted.
                        throw new ArgumentOutOfRangeException("An error has occurred processing a license proposal item. {0} is not a valid proposal type.", idParts[0]);
                }
            }

            // Change the proposal status
            complianceCore.SoftwareLicenseUpdateProposalAcceptByManyIDs(acceptUseRights.ToArray(), acceptTitles.ToArray(), rejectTypeChanges.ToArray());
        }

        /// <summary>
        /// Ignoring only sets the status on every matching proposal; unlike AcceptUpdates, there is
        /// no single-match requirement.
        /// </summary>
        public void IgnoreUpdates(string[] ids)
        {
            UpdateProposalsWithStatus(ids, (int)SoftwareLicenseProposalType.Ignored);
        }

        public void RecalculateUpdates(string[] licenseUpdateIDs)
        {
            // License ids are the second '_' part of each update id, deduplicated so each license
            // is recalculated once; e.g. 'Title_8_3' and 'UseRight_8_5_1' both give 8.
            var licenseIDs = (from licenseUpdateID in licenseUpdateIDs.ToList()
                              select int.Parse(licenseUpdateID.Split('_')[1])).Distinct();

            var engine = new LicenseUpdateEngine(DatabaseLayer);
            engine.Recalculate(licenseIDs.ToArray());
        }

        #region Helpers - Private
        /// <summary>
        /// Each list is preselected with the model's current target id and filled from procedures
        /// keyed by the product's current software title.
        /// </summary>
        private void UpdateSoftwareLicenseProductUpgradeAndDowngradeRights(SoftwareLicenseProductEditModel model)
        {
            model.UpgradeToVersionList = new StringWithKey<int>(model.UpgradeToVersionID, DatabaseLayer.Procedures.SoftwareTitleVersionGetAllByFullNameAndGreaterThanWeight(model.CurrentSoftwareTitleID), "SoftwareTitleVersionID", "VersionName");
            model.DowngradeToVersionList = new StringWithKey<int>(model.DowngradeToVersionID, DatabaseLayer.Procedures.SoftwareTitleVersionGetAllByFullNameAndLesserThanWeight(model.CurrentSoftwareTitleID), "SoftwareTitleVersionID", "VersionName");
            model.DowngradeToEditionList = new StringWithKey<int>(model.DowngradeToEditionID, DatabaseLayer.Procedures.SoftwareTitleEditionGetAllByFullNameAndLesserThanWeight(model.CurrentSoftwareTitleID), "SoftwareTitleEditionID", "EditionName");
        }

        /// <summary>
        /// Applies one status to the proposals named by each id; an unparsable or unknown type
        /// throws, and statuses already saved for earlier ids remain saved.
        /// </summary>
        private void UpdateProposalsWithStatus(string[] ids, int statusID)
        {
            // The formatof the id string is [proposal type]_[license id]_[item id]
            foreach (var id in ids)
            {
                // isolate the constituent parts of the left table record.
                var idParts = id.Split('_');
                // license id (all types have this)
                var licenseID = int.Parse(idParts[1]);
                LicenseUpdateType proposalType;
                if (!Enum.TryParse(idParts[0], out proposalType))
                {
                    proposalType = LicenseUpdateType.None;
                }

                switch (proposalType)
                {
                    case LicenseUpdateType.Title:
                        // Title ids use the third part as the title id.
                        ChangeStatusOnTitleLicenseProposal(licenseID, int.Parse(idParts[2]), statusID);
                        break;
                    case LicenseUpdateType.LicenseType:
                        ChangeStatusOnLicenseTypeChangeProposal(licenseID, statusID);
                        break;
                    // Only the use right name id is used, so every proposal for that use right on
                    // the license changes, whatever its product.
                    case LicenseUpdateType.UseRight:
                        ChangeStatusOnLicenseUseRightProposal(licenseID, int.Parse(idParts[2]), statusID);
                        break;
                    default:
                        throw new ArgumentOutOfRangeException("An error has occurred processing a license proposal item. {0} is not a valid proposal type.", idParts[0]);
                }
            }
        }

        /// <summary>
        /// Change proposal status
        /// </summary>
        private void ChangeStatusOnTitleLicenseProposal(int licenseID, int softaretitleID, int newStatusID)
        {
            // Every proposal for the title is updated and then saved in one SaveAll; nothing is
            // saved when none match.
            var cp = (from a in DatabaseLayer.SoftwareTitleLicenseProposal.GetAllBySoftwareLicenseID(licenseID)
                      where a.SoftwareTitleID == softaretitleID
                      select a).ToList();

            var updatedProposals = new SoftwareTitleLicenseProposalCollection();
            foreach (var p in cp)
            {
                p.SoftwareLicenseProposalStatusID = newStatusID;
                updatedProposals.Add(p);
            }

            // Skips the save call for an empty collection.
            if (updatedProposals.Any())
            {
                DatabaseLayer.SoftwareTitleLicenseProposal.SaveAll(updatedProposals);
            }
        }

        /// <summary>
        /// Change proposal status
        /// </summary>
        private void ChangeStatusOnLicenseTypeChangeProposal(int licenseID, int newStatusID)
        {
            // Type change proposals need no item id; every one for the license gets the new
            // status.
            var proposals = DatabaseLayer.SoftwareLicenseTypeChangeProposal.GetAllBySoftwareLicenseID(licenseID);
            var editedProposals = new SoftwareLicenseTypeChangeProposalCollection();
            foreach (var p in proposals)
            {
                p.SoftwareLicenseProposalStatusID = newStatusID;
                editedProposals.Add(p);
            }

            if (editedProposals.Any())
            {
                DatabaseLayer.SoftwareLicenseTypeChangeProposal.SaveAll(editedProposals);
            }
        }

        /// <summary>
        /// Change proposal status
        /// </summary>
        private void ChangeStatusOnLicenseUseRightProposal(int licenseID, int useRightNameID, int newStatusID)
        {
            var cp = (from a in DatabaseLayer.SoftwareLicenseUseRightProposal.GetAllBySoftwareLicenseID(licenseID)
                      where a.SoftwareLicenseUseRightNameID == useRightNameID
                      select a).ToList();

            var updatedProposals = new SoftwareLicenseUseRightProposalCollection();
            foreach (var p in cp)
            {
                p.SoftwareLicenseProposalStatusID = newStatusID;
                updatedProposals.Add(p);
            }

            if (updatedProposals.Any())
            {
                DatabaseLayer.SoftwareLicenseUseRightProposal.SaveAll(updatedProposals);
            }
        }
        #endregion


        /// <summary>
        /// Get Licenses for Filter
        /// </summary>
        /// <param name="licenseTypeId">License Type ID</param>
        /// <returns>List of licenses of the given type for filter</returns>
        public IEnumerable<ApplicationLicense> GetLicensesForFilter(int licenseTypeId)
        {
            // The projection is built in the query, so only the id and name are read; the type is
            // copied from the argument.
            return Session.Query<SoftwareLicense>().Where(x => x.LicenseTypeID == licenseTypeId).Select(
                x => new ApplicationLicense
                {
                    LicenseId = x.SoftwareLicenseID,
                    LicenseName = x.Name,
                    LicenseTypeId = licenseTypeId
                });
        }

        /// <summary>
        /// Get All Licences for Filter
        /// </summary>
        /// <returns>List of all licenses for filter</returns>
        public IEnumerable<ApplicationLicense> GetAllLicensesForFilter()
        {
            // Same projection as the filtered variant, but the type is read from each license.
            return Session.Query<SoftwareLicense>().Select(
                x => new ApplicationLicense
                {
                    LicenseId = x.SoftwareLicenseID,
                    LicenseName = x.Name,
                    LicenseTypeId = x.LicenseTypeID,
                });
        }

        /// <summary>
        /// Returns true if the license key is allocated for the license
        /// </summary>
        /// <param name="licenseKeyId">license key id</param>
        /// <param name="licenseId">license id</param>
        /// <returns>true/false</returns>
        public bool SoftwareLicenseKeyInUse(int licenseKeyId, int licenseId)
        {
            // True when at least one allocation links this key to this license.
            return Session.Query<SoftwareLicenseAllocation>()
                .Where(s => s.SoftwareLicenseKeyID == licenseKeyId && s.SoftwareLicenseID == licenseId)
                .Any();
        }

        /// <summary>
        /// Key existence checks and key edits are handled by the persistence strategy.
        /// </summary>
        public bool IsSoftwareLicenseKeyValueExists(int licenseId, string licenseKeyValue)
        {
            return m_persistence.IsSoftwareLicenseKeyValueExists(licenseId, licenseKeyValue);
        }

        public void SaveLicenseKey(int licenseKeyId, string licenseKeyValue, int licenseId)
        {
            m_persistence.SaveLicenseKey(licenseKeyId, licenseKeyValue, licenseId);
        }

        public void DeleteLicenseKey(int licenseKeyId, int licenseId)
        {
            m_persistence.DeleteLicenseKey(licenseKeyId, licenseId);
        }

        public IList<KeyValuePair<object, string>> GetLicenseKeysByLicense(int licenseId, int licenseKeyAllocationMethod)
        {
            return m_persistence.GetLicenseKeysByLicense(licenseId, licenseKeyAllocationMethod);
        }

        /// <summary>
        /// Starts from the same optional type filter as SearchForLicenses, then narrows by
        /// allocation kind.
        /// </summary>
        private IQueryable<LicenseSearchModel> SearchForLicensesFiltered(int? licTypeId, bool filterByDevice = true)
        {
            var query = licTypeId == null || licTypeId.Value == 0 ? Session.Query<LicenseSearchModel>() : Session.Query<LicenseSearchModel>().Where(x => x.Type == licTypeId.Value);

            // Only usage rights allowing device allocations can be allocated to a device.
            // Only usage rights allowing user allocations can be allocated to a user.
            if (filterByDevice)
            {
                // Joined with SoftwareLicenseType on the type id so that only types whose
                // allocation flag is true remain; selecting the license side keeps the result
                // type.
                query = query.Join(Session.Query<SoftwareLicenseType>(),
                   license => license.Type,
                   slt => slt.SoftwareLicenseTypeID,
                   (license, slt) => new { license, slt }).Where(x => x.slt.DoesLicenseAllowComputerAllocations == true).Select(x => x.license);
            }
            else
            {
                query = query.Join(Session.Query<SoftwareLicenseType>(),
                   license => license.Type,
                   slt => slt.SoftwareLicenseTypeID,
                   (license, slt) => new { license, slt }).Where(x => x.slt.DoesLicenseAllowUserAllocations == true).Select(x => x.license);
            }

            return query;
        }

        //always must be used in a 'view' mode
        public IEnumerable<ApplicationSearchModel> GetApplicationsByLicenseTypes(string searchText, string searchParam)
        {
            // Extract the licence types ids from the string given as query argument.
            var licTypeKeys = !string.IsNullOrEmpty(searchParam)
                                ? searchParam.Trim('"').Split(',').Select(s => { int intOut; if (!int.TryParse(s.Trim(), out intOut)) intOut = 0; return intOut; }).Where(x => 0 != x).ToArray()
                                : new int[] { };

            // Titles linked to any license of the given types; with no valid type ids nothing
            // matches, so no applications are returned.
            var titleKeys = Session.Query<SoftwareLicense>().Where(x => licTypeKeys.Contains(x.LicenseTypeID))
                .Join(Session.Query<SoftwareTitleLicense>(), sl => sl.SoftwareLicenseID, stl => stl.SoftwareLicenseID,
                (sl, stl) => new { sl, stl })
                .Select(x => x.stl.SoftwareTitleID);

            // titleKeys is still a query, so the title lookup is composed into the application
            // query instead of being loaded first.
            var query = Session.Query<ApplicationSearchModel>().Where(app => titleKeys.Contains(app.SoftwareTitleID));
            return new SearchQueryable<ApplicationSearchModel>(query, searchText);
        }

        /// <summary>
        /// This method imports the license keys file
        /// </summary>
        /// <param name="fileStream">fileStream</param>
        /// <param name="fileName">fileName</param>
        public int ImportLicenseKeysFile(Stream fileStream, string fileName, int softwareLicenseId)
        {
            // Initialize the helper class to parse the CSV file
            var importHelper = new ImportHelper(ImportTypeEnum.ImportType.LicenseKey);
            // The import helper parses the uploaded stream as a license key import, using the file
            // name.
            ImportRecordCollection records = importHelper.RunImport(fileStream, fileName);

            // I want distinct values for license keys but I want an error if the
            // column named LicenseKeyValue doesn't exist.
            // I also choose not to throw an exception when a cell value doesn't exist.
            var licenseKeys = records.Where(r => r != null).Select(r =>
            {
                // The dictionary index will throw an exception
                // if the column doesn't exist.
                return new Tuple<ImportRecord, NameValue>(r, r.Properties[c_LicenseKeyColumnHeader]);
            }).Where(a => a.Item2 != null && !string.IsNullOrEmpty(a.Item2.Value)).Select(t => t.Item2.Value).Distinct().Select(k => new SoftwareLicenseKey(0, k));

            // save the license keys to the database
            var softwareLicenseKey = new SoftwareLicenseKeyCollection();
            // Null records and missing or empty key cells were dropped and repeats within the file
            // removed, e.g. 'A', '', 'A', 'B' give 'A' and 'B'; each value becomes a new key
            // object with id 0.
            foreach (var key in licenseKeys)
            {
                softwareLicenseKey.Add(key);
            }
            // A file with no usable keys causes no save, and 0 is returned.
            if (softwareLicenseKey.Count > 0)
            {
                SaveLicenseKeys(softwareLicenseId, softwareLicenseKey);
            }

            // return the count of license keys imported
            return softwareLicenseKey.Count;
        }

        /// <summary>
        /// Sets the license id on every key, then saves the whole collection in one call.
        /// </summary>
        private void SaveLicenseKeys(int softwareLicenseID, SoftwareLicenseKeyCollection licenseKeys)
        {
            foreach (var licenseKey in licenseKeys)
            {
                licenseKey.SoftwareLicenseID = softwareLicenseID;
            }

            DatabaseLayer.SoftwareLicenseKey.SaveAll(licenseKeys);
        }
    }
}
