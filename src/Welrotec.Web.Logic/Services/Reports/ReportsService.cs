using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Web;
using DevExpress.Xpo;
using Welrotec.Common.Logging;
using Welrotec.Web.Core;
using Welrotec.Web.Core.Caching;
using Welrotec.Web.Core.Display;
using Welrotec.Web.Core.Models;
using Welrotec.Web.Data.ViewModels;
using Welrotec.Web.Data.ViewModels.LicensingSettings;
using Welrotec.Web.Data.ViewModels.Reports;
using Welrotec.Web.Logic.Persistence;
using Welrotec.Web.Logic.Services.DataInputs;
using Welrotec.Web.Logic.Services.SystemSettings;
using GalveTix.Compliance.Database.API;
using GalveTix.Database;
using GalveTix.Database.Xpo;

namespace Welrotec.Web.Logic.Services.Reports
{
    /// <summary>
    /// Implements reports service
    /// </summary>
    public class ReportsService : LogicServiceBase<IReportsService>, IReportsService
    {
        private readonly ISystemSettingsService m_SystemSettings;
        private readonly IDataInputsService m_DataInputs;
        private readonly ReportBuilderPersistenceStrategy m_ReportBuilder;
        /// <summary>
        /// Called once per operation, so each call works with its own ReportSnapshotManager instead
        /// of one shared by the service.
        /// </summary>
        private readonly Func<ReportSnapshotManager> m_ReportSnapshotManagerFactory;

        private static readonly ILogger log = LogManager.GetLogger<ReportsService>();

        /// <summary>
        /// Initializes the service
        /// </summary>        
        public ReportsService(IComplianceDatabaseLayer databaseLayer, 
                              ISystemSettingsService systemSettings, 
                              IDataInputsService dataInputs,
                              ReportBuilderPersistenceStrategy reportBuilderPersistence,
                              Func<ReportSnapshotManager> reportSnapshotFactory)
            : base(databaseLayer)
        {
            m_SystemSettings = "systemSettings".MustExist(systemSettings);
            m_DataInputs = "dataInputs".MustExist(dataInputs);

            m_ReportBuilder = reportBuilderPersistence;
            m_ReportSnapshotManagerFactory = reportSnapshotFactory;            
        }

        #region SearchOperatorMultiSelect
        /// <summary>
        /// Searches the operator names based on the criteria
        /// </summary>        
        /// <returns></returns>
        public IEnumerable<OperatorSearchModel> SearchOperatorMultiSelect(string searchText, int searchParam = 0)
        {        
            return new SearchQueryable<OperatorSearchModel>(Session.Query<OperatorSearchModel>(), searchText);
        }
        #endregion

        #region Delete Report
        /// <summary>
        /// Deletes a report folder
        /// </summary>
        /// <param name="folderID"></param>
        public void DeleteSearchFolder(int folderID)
        {
            bool hasPrivateReports = false;

            // Checked before anything is loaded. The check reads the current HTTP route, so this
            // method only works inside a request.
            EnsureOperatorHasModifyAccessRight();

            // load
            ComplianceSearchFolder folder = DatabaseLayer.ComplianceSearchFolder.GetByID(folderID);

            // checks
            EnsureOperatorCanModifyFolder(folder);

            // delete specified folder and it's child folders            
            ComplianceSearchFolderCollection childFolders = DatabaseLayer.ComplianceSearchFolder.GetAllByParentFolderID (folderID);
            // Children are handled depth first, and each recursive call repeats the access and
            // folder checks. A child that fails them throws and stops the loop, but siblings
            // handled before it have already been processed.
            foreach (ComplianceSearchFolder childFolder in childFolders)
                DeleteSearchFolder (childFolder.ComplianceSearchFolderID);

            // check if current user has private reports and delete the folder if not
            var queryResults = Session.ExecuteQuery(string.Format("select dbo.HasPrivateReports({0}, {1})", CurrentOperatorID, folderID));
            // Reads the first column of the first row of the first result set; a missing result
            // set throws here. A SQL bit arrives as "True" or "False". Any text bool.TryParse
            // cannot read leaves hasPrivateReports false, which takes the branch that removes the
            // whole folder.
            string hasPrivateReportsWithReportToBeDeleted = queryResults.ResultSet.FirstOrDefault().Rows[0].Values[0].ToString();
            bool.TryParse(hasPrivateReportsWithReportToBeDeleted, out hasPrivateReports);
          
            // The folder is kept while it holds private reports the current operator may not
            // delete. Only the reports this operator is allowed to remove are deleted.
            if (hasPrivateReports)
            {
                DeleteAllPublicReportsAndPrivateReportsForCurrentUserOnly(folderID);
            }
            else
            {
                DatabaseLayer.ComplianceSearchFolder.RemoveByID(folderID);
            }
        }

        // delete all public reports and private reports for current use only
        private void DeleteAllPublicReportsAndPrivateReportsForCurrentUserOnly(int folderID)
        {
            // Collects only reports the current operator created or that are public. Other
            // operators' private reports stay, and so does their folder.
            ComplianceSavedSearchCollection reports = DatabaseLayer.ComplianceSavedSearch.GetAllByComplianceSearchFolderID(folderID);
            List<int> reportIdList = new List<int>();

            foreach (ComplianceSavedSearch report in reports)
            {
                bool validToDelete = ((report.CreatedByOperatorID == CurrentOperatorID) || (report.RestrictedAccessTypeID == (int)RestrictedAccessType.Public));
                if (validToDelete)
                {
                    reportIdList.Add(report.ComplianceSavedSearchID);
                }
            }

            if (reportIdList.Count > 0)
            {
                // DeleteReports checks the modify right again and throws on the first id it
                // refuses. Ids earlier in the array have already been removed by then.
                DeleteReports(reportIdList.ToArray());
            }
        }

        /// <summary>
        /// Renames a report folder
        /// </summary>
        /// <param name="folderID"></param>
        /// <param name="newName"></param>
        public void RenameSearchFolder(int folderID, string newName)
        {
            EnsureOperatorHasModifyAccessRight();

            // load
            ComplianceSearchFolder folder = DatabaseLayer.ComplianceSearchFolder.GetByID(folderID);

            // checks
            EnsureOperatorCanModifyFolder(folder);

            // rename
            folder.Name = newName;
            DatabaseLayer.ComplianceSearchFolder.Save(folder);
        }

        /// <summary>
        /// Deletes reports
        /// </summary>
        /// <param name="ids"></param>
        public void DeleteReports(int[] ids)
        {
            EnsureOperatorHasModifyAccessRight();

            // Each id is checked on its own, and the first refusal throws. Reports removed earlier
            // in the loop stay removed.
            foreach (int id in ids)
            {
                var restrictions = DatabaseLayer.ComplianceSavedSearchCurrentUser.GetByComplianceSavedSearchID(id);
                // A null row means the current-user view does not expose this report. A report
                // that carries a system ID is built in and is never deleted here.
                if (restrictions != null
                    && !restrictions.ComplianceSavedSearchSystemIDNullable.HasValue)
                {
                    DatabaseLayer.ComplianceSavedSearch.RemoveByID(id);
                }
                else 
                {
                    throw new System.Security.SecurityException(string.Format("Operator does not have the required rights to delete report ID: '{0}'", id));
                }
            }
        }
        #endregion

        #region Folder tree
        
        /// <summary>
        /// Creates a new search folder under given folder
        /// </summary>
        /// <param name="newFolder">specifies the parent folder ID, folder name and report type in string</param>
        public void CreateSearchFolder(ReportFolderTreeModel newFolder)
        {
            // get type id from system view
            int typeId = DatabaseLayer.ComplianceSearchType.GetByTypeName("Custom").ComplianceSearchTypeID;
            // New folders start as deletable and public. CanDelete true is what lets them pass
            // EnsureOperatorCanModifyFolder later.
            ComplianceSearchFolder folder = new ComplianceSearchFolder
            {
                Name = newFolder.TreeName,
                ParentFolderID = newFolder.ParentId,
                ComplianceSearchTypeID = typeId,
                Path = null,
                PredefinedSearchesCreated = false,
                CanDelete = true,
                CreatedByOperatorID = this.CurrentOperatorID,
                RestrictedAccessTypeID = (int)RestrictedAccessType.Public,
            };

            // if the parent folder is private, the new folder is private as well
            if (DatabaseLayer.Procedures.IsSearchFolderPrivate(newFolder.ParentId))
            {
                // Privacy is inherited, so a folder created under a private folder never becomes
                // public.
                folder.RestrictedAccessTypeID = (int)RestrictedAccessType.Private;
            }

            folder.ComplianceSearchFolderID = DatabaseLayer.ComplianceSearchFolder.Save(folder);
        }

        /// <summary>
        /// Gets the search folders for the specified rights type, parent folder ID and collapsed state
        /// </summary>        
        /// <param name="rootFolderId">The root folder to start rendering the tree from, e.g. reports or views</param>
        /// <param name="expandAll">True to expand all (ignore changes flag), false to only expand the changes</param>
        public IEnumerable<ReportFolderTreeModel> GetReportFolders(int rootFolderId, bool expandAll)
        {
            // An empty change list still produces a changes string, so the tree function is always
            // given a changes argument.
            return GetReportFolders(rootFolderId, expandAll, new ListChanges<int, ReportFolderTreeModel>());
        }

        /// <summary>
        /// Gets the search folders for the specified rights type, parent folder ID, collapsed state and new/expanded/removed folders
        /// </summary>        
        /// <param name="rootFolderId">The root folder to start rendering the tree from, e.g. reports or views</param>
        /// <param name="expandAll">True to expand all (ignore changes flag), false to only expand the changes</param>
        public IEnumerable<ReportFolderTreeModel> GetReportFolders(int rootFolderId, bool expandAll, ListChanges<int, ReportFolderTreeModel> folderChanges)
        {
            // The table name is overridden inside the callback, at query time, because the
            // expanded ids only come from the grid request wrapper.
            return new GridQueryable<ReportFolderTreeModel>(
                Session.Query<ReportFolderTreeModel>(),
                (wrapper, queryable) =>
                    {
                        // convert wrapper ids to xml
                        var expandedIds = Conversion.ToXml((wrapper.ExpandedIds ?? new List<int>()).Cast<int>());
                        // A null folderChanges is passed to the function as a SQL null.
                        Session.OverrideTableName<ReportFolderTreeModel>("dbo.Tree_ReportFolderTreeModel({0}, {1}, {2}, {3}, {4})", 
                            new XpoXmlValue(expandedIds), folderChanges == null ? null : folderChanges.ToString(), expandAll, rootFolderId, CurrentOperatorID);
                        return queryable;
                    });
        }
        #endregion

        #region Reports list
        /// <summary>
        /// Gets the list of reports which fit into the criteria
        /// </summary>
        /// <param name="folderID"></param>
        /// <param name="searchText"></param>
        /// <returns></returns>
        public IEnumerable<ReportListModel> GetReports(int? folderID, string searchText)
        {
            IQueryable<ReportListModel> reportList = Session.Query<ReportListModel>();

            if (folderID != null)
            {
                // Show all the reports
                if (string.IsNullOrEmpty(searchText))
                {
                    reportList = reportList.Where(report => report.FolderID == folderID);
                }
                else
                {
                    // Wrapping the id in dots matches a whole path segment. For folder 5, ".5."
                    // matches a segment 5 but not 15 or 52. With search text the whole subtree is
                    // searched; without it, only the folder itself.
                    reportList = reportList.Where(report => report.FolderPath.Contains("." + folderID + ".") &&
                                                  report.Title.Contains(searchText));
                }
            }
            else
            {
                // Show nothing as we don't want a potentially huge list of every single report in existence
                if (string.IsNullOrEmpty(searchText))
                {
                    // With no folder and no text, the result is empty rather than every report.
                    reportList = Enumerable.Empty<ReportListModel>().AsQueryable();
                }
                else
                {
                    reportList = reportList.Where(report => report.Title.Contains(searchText));
                }
            }

            // Materialised first because IsReportAllowed and CanDeleteReport call the access-right
            // helpers, which cannot run in SQL.
            var reportListResult = reportList.ToList()
                .Where(rep => IsReportAllowed(rep))
                .Select(rep =>
                {
                    // Only ever clears CanDelete; a report the model marks as not deletable stays
                    // that way.
                    rep.CanDelete &= CanDeleteReport(rep);
                    return rep; });

            // Forces the lazy Select to run once. Otherwise every enumeration would apply the
            // access checks again.
            return reportListResult.ToList();
        }

        /// <summary>
        /// Gets the report root folder id
        /// </summary>
        [Cache(CacheScope.Session, 3600)]
        public int GetReportRootFolderID(int rootFolderId)
        {
            // First throws when no folder has this system ID. The result is cached per session for
            // 3600 seconds.
            return DatabaseLayer.ComplianceSearchFolder.GetAllBySystemID(rootFolderId).First().ComplianceSearchFolderID;
        }        

        /// <summary>
        /// Checks whether the specified report is allowed for the current operator
        /// </summary>
        /// <param name="report"></param>
        /// <returns></returns>
        private bool IsReportAllowed(ReportListModel report)
        {
            // Get standard system reports default a/r entity is Reports
            bool allowed = true;

            // A built-in report with an override action is judged only by that action on the
            // "Reports" entity, and its link is ignored.
            string action = ReportInfoModel.BuiltInReports.GetBuitlInReportOverrideAction(report.SystemId);
            if (action != null)
            {
                return AccessRightHelper.HasAccessToAction(action, "Reports", true);
            }

            // Non-system reports, calculate a/r entity & action names from object structure of savedsearch object
            // e.g. "CMContracts/ContractsRead-Contracts/Details" with default entity "CMContracts" BUT
            // Licenses/Purchases.Licenses - only root element with default CMLicenses, BUT
            // Licenses/Purchases.Reports/Rpt_LicenseDetails - 3 elements with children's action name defaulting to List
            // Result will make use of the 'last' action found to specify the complete a/r from from the default of 'CMLicenses/Licenses/Reports'
            if (!String.IsNullOrWhiteSpace(report.SavedSearchLink))
            {
                // Segment 0 is the entity and segment 1 the action, then segment 1 becomes the
                // entity for segment 2. For "Licenses/Purchases.Reports/Rpt_LicenseDetails" the
                // second pair is checked after the first and wins when it exists. Segments after
                // the third are ignored. If neither pair exists, the report stays allowed.
                var parts = report.SavedSearchLink.Split('/');

                // check action at left
                if (parts.Length >= 2 && AccessRightHelper.DoesActionExist(parts[1], parts[0], true))
                {
                    allowed = AccessRightHelper.HasAccessToAction(parts[1], parts[0], true);
                }

                // always check and overwrite with next child, if the action does not exist, preferences will be cleared and we can proceed to next
                if (parts.Length >= 3 && AccessRightHelper.DoesActionExist(parts[2], parts[1], true))
                {
                    allowed = AccessRightHelper.HasAccessToAction(parts[2], parts[1], true);
                }
            }

            return allowed;
        }

		#region private methods

        /// <summary>
        /// Calculates and makes sure that an exception thrown if the operator does not have the required rights
        /// </summary> 
        private void EnsureOperatorHasModifyAccessRight()
        {
            // Reports and views share this service; the current controller name decides which
            // right entity applies.
            bool reports = IsReports();

            // entity is CMCustomViews for reports, CMViews otherwise
            if (!AccessRightHelper.HasAccess(reports
                                                 ? "CMCustomViews"
                                                 : "CMViews",
                                             "modify"))
            {
                // Callers see a missing right as a DBConcurrencyException, not a security
                // exception.
                throw new DBConcurrencyException("Operator does not have the needed rights for this action.");
            }
        }

        /// <summary>
        /// Makes sure that an exception thrown if the operator does not have the required rights on folder
        /// </summary>        
        private void EnsureOperatorCanModifyFolder(ComplianceSearchFolder folder)
        {
            // if built-in folder
            if (!folder.CanDelete)
            {
                // CanDelete false marks a built-in folder, which blocks both rename and delete.
                throw new DBConcurrencyException("This folder cannot be renamed or deleted.");
            }

            // if (User Private Folders)
            if (folder.ComplianceSearchFolderSystemID == (int)SystemSearchFolder.PrivateFolder)
            {
                // Only a private folder is restricted to its creator. Any other deletable folder
                // can be changed by any operator with the modify right.
                if (CurrentOperatorID != folder.CreatedByOperatorID)
                    throw new DBConcurrencyException("This folder belongs to another operator.");
            }
        }

        /// <summary>
        /// Determines whether the current user can delete the report
        /// </summary>        
        private bool CanDeleteReport(ReportListModel report)
        {
            bool reports = IsReports();

            // private reports return quite soon
            if (report.RestrictedAccessTypeID == (int)RestrictedAccessType.Private)
            {
                // Private reports can be deleted from the list without the modify right.
                return true;
            }
            
            // entity is CMCustomViews for reports, CMViews otherwise
            if (AccessRightHelper.HasAccess(reports
                                                 ? "CMCustomViews"
                                                 : "CMViews",
                                             "modify"))
            {
                return true;
            }

            return false;
        }
        
        /// <summary>
        /// Determines whether is views or reports
        /// </summary>        
        private bool IsReports()
        {
            // views or reports
            HttpContextBase context = HttpContext.Current.Wrapper();
            IControllerData requestController = context.GetRequestItem(items => items.ControllerData);

            // Exact, case-sensitive comparison with the route's controller name. Outside a request
            // HttpContext.Current is null, so this cannot run there.
            return requestController.ControllerContext.RouteData.GetControllerName() == "Reports";            
        }

        #endregion

        #endregion

        #region Reports

        /// <summary>
        /// Gets report data
        /// </summary>
        /// <param name="reportId">Report to display</param>        
        public ReportInfoModel GetReportInfo(int reportId)
        {
            // security check
            var report = Session.EnsureObjectByKey<ComplianceSavedSearchCurrentUser>(reportId);

            // return the result
            return BuildReportInfo(report);
        }

        /// <summary>
        /// Gets report data
        /// </summary>        
        /// <param name="systemId">ID of the system report to display</param>        
        public ReportInfoModel GetSystemReportInfo(int systemId)
        {
            // security check
            var report = Session.EnsureObjectByField<ComplianceSavedSearchCurrentUser>("ComplianceSavedSearchSystemID", systemId);

            // return the result
            return BuildReportInfo(report);
        }             

        /// <summary>
        /// Gets report results
        /// </summary>
        /// <param name="reportId">ID of the report to display</param>
        /// <param name="queryParams">An instance of the report params</param>        
        /// <param name="forceGenerate">True to force the generation of a new report, ignoring snapshot - if a new report needs to be generation then a snapshot will be saved, regardless of this flag</param>
        /// <param name="schemaOnly">True to return an empty enumerator with one empty instance, the template for all future instances of TModel</param>
        /// <returns></returns>
        public IEnumerable GetReportResults<TParams>(int reportId, TParams queryParams, bool forceGenerate, bool schemaOnly,
            string queryContext = null)
        {
            var reportSnapshotManager = this.m_ReportSnapshotManagerFactory();
            // A schema request never forces generation and never saves a snapshot. forceGenerate
            // only applies when schemaOnly is false.
            return reportSnapshotManager.GetReportResults(reportId, queryParams, forceGenerate && !schemaOnly, saveOnGenerate: !schemaOnly, overrideQueryContext: queryContext);
        }

        /// <summary>
        /// Gets report results
        /// </summary>
        /// <typeparam name="TModel">The type of object to return</typeparam>        
        /// <param name="reportId">ID of the report to display</param>
        /// <param name="queryParams">An instance of the report params</param>        
        /// <param name="forceGenerate">True to force the generation of a new report, ignoring snapshot - if a new report needs to be generation then a snapshot will be saved, regardless of this flag</param>
        /// <returns></returns>
        public IEnumerable<TModel> GetReportResults<TParams, TModel>(int reportId, TParams queryParams, bool forceGenerate,
            string queryContext = null)
        {
            var reportSnapshotManager = this.m_ReportSnapshotManagerFactory();
            // The manager's result must be a sequence of TModel, or the cast fails with
            // InvalidCastException. Save and schema options are left to the manager's defaults.
            return (IQueryable<TModel>)reportSnapshotManager.GetReportResults(reportId, queryParams, forceGenerate, modelType: typeof (TModel),
                overrideQueryContext: queryContext).AsQueryable();
        }

        /// <summary>
        /// Gets column possible values
        /// </summary>        
        [Cache(CacheScope.Application, 60, "Culture")]
        public IList<KeyValuePair<object, string>> GetColumnPossibleValues(string columnName)
        {          
            // Key and text are both DefaultName, so Distinct collapses repeated names. The list is
            // cached application-wide for 60 seconds and varies by culture.
            return m_ReportBuilder.GetColumnPossibleValues(columnName).Select(val => new KeyValuePair<object, string>(val.DefaultName, val.DefaultName)).Distinct().OrderBy(val => val.Value).ToList();
        }
        #endregion

        #region Report Info
        /// <summary>
        /// Builds the report info
        /// </summary>        
        /// <param name="search">The report</param>
        /// <returns></returns>
        private ReportInfoModel BuildReportInfo(ComplianceSavedSearchCurrentUser search)
        {
            var reportSnapshotManager = this.m_ReportSnapshotManagerFactory();
            // A null snapshot leaves SnapshotDate null. Otherwise the stored UTC time is shown in
            // the operator's time zone.
            var snapshot = reportSnapshotManager.GetSnapshotInfo(search.ComplianceSavedSearchID, ReportInfoModel.GetQueryContext(search.ComplianceSavedSearchID));
            var reconcile = m_DataInputs.GetReconcileHealth();

            // Only user-built reports are editable: they need search XML, no system ID and no
            // saved-search link. Every report can be copied.
            var info = new ReportInfoModel
                           {
                               ReportId = search.ComplianceSavedSearchID,
                               Title = search.SearchName,
                               Description = search.Description,
                               IsNew = false,
                               IsEditable = !string.IsNullOrWhiteSpace(search.SearchXML) && !search.ComplianceSavedSearchSystemIDNullable.HasValue && string.IsNullOrEmpty(search.SavedSearchLink),
                               IsCopyable = true,
                               SnapshotDate = (snapshot == null) ? null : (DateTime?)m_SystemSettings.ConvertToOperatorTimeZoneFromUTC(snapshot.SnapshotDate),
                               LastReconcileDate = reconcile.LastSuccessful,
                               SavedSearchLink = search.SavedSearchLink,
                               SavedSearchFilter = search.SavedSearchFilter
                           };

            return info;
        }       
        #endregion

        #region Report builder
        /// <summary>
        /// Converts the report SystemId to the report Id in the DB
        /// We have to do this because sometimes we need to force a report refresh (e.g. Time Based Reports) and these
        /// need to be run off the SystemId from javascript
        /// </summary>
        /// <param name="systemId"></param>        
        [Cache(CacheScope.Localization, 60)]
        public int GetReportIdFromSystemId(int systemId)
        {            
            var queryResults = DatabaseLayer.ComplianceSavedSearch.GetAllBySystemID(systemId);
            // First throws when no report has this system ID.
            return queryResults.First().ComplianceSavedSearchID;
        }

        /// <summary>
        /// Determines whether a given report is editable or not
        /// </summary>
        /// <param name="reportId">The id of the report to check</param>
        /// <returns>True if the report is editable, False if not</returns>
        public bool IsReportEditable(int reportId)
        {
            var report = DatabaseLayer.ComplianceSavedSearch.GetByID(reportId);
            // Looks only at the system ID and the search XML; SavedSearchLink is not considered
            // here.
            if (report.IsComplianceSavedSearchSystemIDNull && !report.IsSearchXMLNull)
            {
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Gets an empty report
        /// </summary>
        public ReportBuilderView GetEmptyReportForEdit(int searchFolderId)
        {            
            var report = m_ReportBuilder.LoadEmpty();
            // The folder is set here so the report is stored in the folder the builder was opened
            // from.
            report.FolderID = searchFolderId;
            return report;
        }

        /// <summary>
        /// Retrieves a report for editing
        /// </summary>        
        public ReportBuilderView GetReportForEdit(int reportId)
        {            
            var report = m_ReportBuilder.Load(reportId);            
            return report;
        }

        /// <summary>
        /// Retrieves a copy of a report for editing
        /// </summary>        
        public ReportBuilderView CloneReportForEdit(int reportId)
        {
            var report = m_ReportBuilder.Load(reportId);
            // The copy is flagged new and gets a marked name; for example "Sales" becomes "Sales
            // *".
            report.IsNew = true;
            report.Name = report.Name + " *";            
            return report;
        }

        /// <summary>
        /// Gets the report objects
        /// </summary>        
        /// <param name="name">The names of the objects to retrieve or just empty to retrieve all objects</param>
        /// <returns></returns>
        public IEnumerable<ReportBuilderSystemObjectModel> GetReportObjects(params string[] name)
        {            
            return m_ReportBuilder.GetReportObjects(name);
        }

        /// <summary>
        /// Gets a list of all PredefinedReports that are in the root of the Built-In Reports Folder
        /// </summary>
        public IEnumerable<KeyValuePair<object, string>> GetDefaultReportObjectNames()
        {
            return m_ReportBuilder.GetDefaultReportObjectNames();
        }

        /// <summary>
        /// Gets the reports results
        /// </summary>
        /// <param name="report">The report structure</param>
        /// <param name="queryParams">Query params</param>
        /// <param name="forceGenerate">True to force the report to regenerate the snapshot, false to use the snapshot if exists</param>        
        /// <returns></returns>
        public IEnumerable GetReportPreview<TParams>(ReportBuilderView report, TParams queryParams = default(TParams), bool forceGenerate = true)
        {            
            return m_ReportBuilder.GetPreviewResults(report, queryParams, forceGenerate);
        }

        /// <summary>
        /// Gets the report schema
        /// </summary>        
        public IEnumerable GetReportSchema(ReportBuilderView report)
        {   
            return m_ReportBuilder.GetReportSchema(report);
        }

        /// <summary>
        /// Saves the report
        /// </summary>        
        public void SaveReport(ReportBuilderView report)
        {
            // Save runs before the snapshots are removed. Later results are then regenerated from
            // the saved definition instead of an old snapshot.
            m_ReportBuilder.Save(report);
            ReportSnapshotManager reportSnapshotManager = this.m_ReportSnapshotManagerFactory();
            // Must remove all existing snapshots
            reportSnapshotManager.DeleteSnapshots(report.Id);
        }
        #endregion

        #region CalculateParentIDsForFolder
        // returns a list of IDs for all the folders that are direct parents of the given folder id.
        public List<int> CalculateParentIDsForFolder(int folderID)
        {
            // Returns the nearest parent first up to the root; for folder 7 in 4 in 1 the result
            // is [4, 1]. A root folder gives an empty list, and an unknown folder gives null.
            ComplianceSearchFolder folder = DatabaseLayer.ComplianceSearchFolder.GetByID(folderID);
            if (folder != null)
            {
                var ids = new List<int>();                
                while ((folder != null) && (folder.ParentFolderIDNullable.HasValue))
                {
                    ids.Add(folder.ParentFolderID);                    
                    // A parent id that no longer loads ends the walk with the ids collected so
                    // far.
                    folder = DatabaseLayer.ComplianceSearchFolder.GetByID(folder.ParentFolderID);
                }
                return ids;
            }            
            return null;
        }
        #endregion

        #region CALReconciliation
        /// <summary>
        /// Searches the CAL License report
        /// </summary>
        /// <returns></returns>
        public IEnumerable<CALLicenseSummaryModel> SearchForCALLicense(IEnumerable<CALLicenseSummaryModel> licenseModel)
        {
            // Works over the supplied in-memory sequence; nothing here reads the database.
            return new GridQueryable<CALLicenseSummaryModel>(licenseModel, (wrapper, queryable) =>
            {
                return wrapper.GetTreeQueryable(queryable, 1);
            });            
        }
        #endregion

        #region SaaS
        /// <summary>
        /// Searches the SaaS User License
        /// </summary>
        /// <returns></returns>
        public IEnumerable<SaaSUsageSummaryModel> SearchForSaaSUserLicense(IEnumerable<SaaSUsageSummaryModel> licenseModel)
        {
            // Works over the supplied in-memory sequence; nothing here reads the database.
            return new GridQueryable<SaaSUsageSummaryModel>(licenseModel, (wrapper, queryable) =>
            {
                return wrapper.GetTreeQueryable(queryable, 1);
            });
        }
        #endregion
    }
}
