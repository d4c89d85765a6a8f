using System;
using System.Collections;
using System.Linq;
using System.Configuration;
using System.Collections.Generic;
using System.Data;
using System.Web;
using System.Web.Caching;
using System.Web.Mvc;
using GalveTix.Compliance.Database.API;
using GalveTix.Database;
using GalveTix.Database.API;
using GalveTix.Database.Xpo;
using Welrotec.Web.Core;
using Welrotec.Web.Core.Caching;
using Welrotec.Web.Core.Display;
using Welrotec.Web.Data.ViewModels;
using Welrotec.Web.Logic.Services.SystemSettings;
using Welrotec.Web.Logic.Persistence;
using Welrotec.Web.Core.Models;
using Welrotec.Web.Core.Configuration;

namespace Welrotec.Web.Logic.Services.Models
{
    /// <summary>
    /// Service layer logic for Models (Views and other meta data) 
    /// </summary>
    public class ModelsService : LogicServiceBase<IModelsService>, IModelsService, IModelNames
    {
        /// <summary>
        /// Read only by SaveView, which copies the operator's grid settings into the view's filter
        /// parameters.
        /// </summary>
        private ISystemSettingsService m_SystemSettings;

        /// <summary>
        /// <see cref="ModelsService" /> constructor.
        /// </summary>
        /// <param name="databaseLayer">Database layer object for the current context.</param> 
        /// <param name="systemSettings">System settings value for the current context. Injected via Autofac.</param>
        public ModelsService(IComplianceDatabaseLayer databaseLayer, ISystemSettingsService systemSettings) 
            : base(databaseLayer)
        {
            Ensure.ArgumentNotNull("databaseLayer", databaseLayer);
            Ensure.ArgumentNotNull("systemSettings", systemSettings);
            m_SystemSettings = systemSettings;
        }
        #region Get Model Names

        /// <summary>
        /// Finds all names for a given model name
        ///</summary>
        ///<param name="keys"></param>
        ///<typeparam name="TModel"></typeparam>
        ///<returns></returns>
        public IEnumerable<string> GetModelNames<TModel>(IEnumerable keys)
        {
            return GetModelNames(typeof(TModel), keys);
        }

        /// <summary>
        /// Finds all names for a given model name
        ///</summary>
        ///<param name="modelType"></param>
        ///<param name="keys"></param>
        ///<returns></returns>
        public IEnumerable<string> GetModelNames(Type modelType, IEnumerable keys)
        {
            Ensure.ArgumentNotNull("modelType", modelType);
            // The display property named by the view model is the one column selected for each
            // matching row.
            IViewModel viewModel = Conversion.GetViewModel(modelType);
            // ToList runs the query here, not when the caller enumerates. Cast<string> throws if
            // the display property is not a string. Names sort with the default comparer, which is
            // case-sensitive and culture-aware.
            IEnumerable<string> names = Session.Query(modelType, keys)
                .MakeSelect(new DevExpress.Data.Filtering.OperandProperty(viewModel.DisplayPropertyName)).Cast<string>().OrderBy(name => name).ToList();
            return names;
        }

        #endregion
        #region Model Snapshot Handling

        /// <summary>
        /// Gets model provided from query function or session snapshot based on query context.
        /// </summary>
        /// <param name="query"></param>
        /// <param name="additionalKeys"></param>
        /// <param name="queryContext"></param>
        /// <param name="generateAlways"></param>
        /// <typeparam name="TModel"></typeparam>
        /// <param name="generateAuto"></param>
        public IEnumerable<TModel> GetQuerySnapshotWithChanges<TModel>(IEnumerable<TModel> query, IEnumerable additionalKeys, string queryContext = null, bool generateAlways = false, bool generateAuto = true)
        {
            // When snapshots are off for this context, the caller's query is returned as given and
            // no stored procedures run.
            if (IsSnapshotEnabled(queryContext))
            {
                QuerySnapshotManager<TModel> snapshotMgr = GetSnapshotManager(query, queryContext);
                XpoSession snapshotSession = snapshotMgr.GetSnapshotSession();

                // The XPO table name and key property of TModel are the view and key column names
                // that both stored procedures expect.
                DevExpress.Xpo.Metadata.XPClassInfo info = Session.GetClassInfo<TModel>();
                string viewName = info.TableName;
                string keyName = info.KeyProperty.Name;

                // Run dependency inject script in SQL to insert/update into ComplianceXpoFunctionDependencySingle and ComplianceXpoFunctionDependency Tables

                using (Session.DoMessagesToLog("SqlProceduresClr"))
                {
                    // Kept ahead of GetChangedKeys so the dependency rows for this view are in
                    // place before changes are collected.
                    DatabaseLayer.Execute("SyncDependencies", DatabaseLayer.CreateParameter("@viewName", viewName));
                }


                // Get changes from SQL
                // INPUT:
                // - Snapshot session UID
                // - Generation of changes to get
                // OUTPUT:
                // - Snapshot session UID (updated)
                // - New generation of changes
                // - Primary key values of changed records
                // - Flag indicating full rebuild required

                DatabaseParameter paramSessionUid = DatabaseLayer.CreateParameter("@sessionUid", DbType.String, ParameterDirection.InputOutput);
                // A string output parameter needs an explicit Size, or the UID coming back from
                // the procedure has no room to fit.
                paramSessionUid.Size = 4000;
                // When no snapshot exists yet, neither the UID nor the generation gets a value
                // before the call.
                DatabaseParameter paramGeneration = DatabaseLayer.CreateParameter("@generation", DbType.Int64, ParameterDirection.InputOutput);
                DatabaseParameter paramRebuild = DatabaseLayer.CreateParameter("@rebuild", DbType.Boolean, ParameterDirection.Output);
                // The (bool) cast below relies on this parameter holding a bool after the call.
                paramRebuild.Value = false;

                // Depnedency change is stored in the SnapshotPropertyTable with Tenant ID to fetch all master tables corresponding to tenant
                int tenantId = DatabaseTenantContext.ContextTenantID.GetValueOrDefault(1);
                // One key per tenant, with tenant 1 when there is no tenant context. Tenant 7
                // gives "Tenant-7-ChangeGeneration".
                var snaphotChangePropertyName = $"Tenant-{tenantId}-ChangeGeneration";



                QuerySnapshot snapshotInfo = snapshotMgr.GetSnapshotInfo(queryContext);
                if (snapshotInfo != null)
                {
                    // The stored value has the form "<uid>:<generation>". For example, "abc:42"
                    // gives UID "abc" and generation 42.
                    string property = snapshotSession.GetExtentedProperty<string>(snapshotInfo.SnapshotName, snaphotChangePropertyName);
                    string[] parts = property?.Split(new[] { ':' }, StringSplitOptions.RemoveEmptyEntries);
                    // Resize also turns a null array into two null slots. With no stored property,
                    // the UID becomes "" and the generation 0. Anything after a second ':' is
                    // dropped.
                    Array.Resize(ref parts, 2);

                    paramSessionUid.Value = parts[0] ?? string.Empty;
                    long generation = 0;
                    // An unparsable generation becomes 0.
                    long.TryParse(parts[1] ?? string.Empty, out generation);
                    paramGeneration.Value = generation;
                }

                DatabaseObjectCollection results = null;
                using (Session.DoMessagesToLog("SqlProceduresClr"))
                {
                    // A dirty-read transaction is opened only when none is active. Inside an
                    // existing transaction the call joins it, and Disposable.Empty does nothing.
                    using (Session.TransactionCount == 0 ? Session.DoDirtyReadTransaction() : Disposable.Empty())
                    {
                        results = DatabaseLayer.GetResults("GetChangedKeys",
                            DatabaseLayer.CreateParameter("@viewName", viewName),
                            DatabaseLayer.CreateParameter("@keyName", keyName),
                            paramSessionUid,
                            paramGeneration,
                            paramRebuild);
                    }
                }

                //Add changed records keys to additionalKeys, de-dup handled in UpdateSnapshot GetUpdateQueryResults method
                List<object> changeKeys = results.CollateField(keyName).Cast<object>().ToList();
                // additionalKeys may be null. Caller keys are merged with changed keys even if
                // they repeat.
                if (additionalKeys != null)
                    changeKeys.AddRange(additionalKeys.Cast<object>());

                //generateAuto false will handle avoiding the regeneration of query like UpgradesOption1.
                IEnumerable<TModel> models = null;
                // Refresh when anything changed, when SQL asks for a rebuild, or when the caller
                // disables the auto time window.
                if (changeKeys.Any() || (bool)paramRebuild.Value || !generateAuto)
                {
                    // 1 to 1000 keys take the incremental update. 0 keys (rebuild or generateAuto
                    // false) or 1001 and more force a full regeneration.
                    if (changeKeys.Count > 0 && changeKeys.Count <= 1000)
                    {
                        models = snapshotMgr.UpdateSnapshot(changeKeys, queryContext, false, true);
                    }
                    else
                    {
                        models = snapshotMgr.GetQueryResults(queryContext, true, false);
                    }

                    var sampleElement = models.AsQueryable().ElementType;
                    var viewSnapshotName = sampleElement.Name;
                    // The new "uid:generation" pair is saved only on this refresh path. The next
                    // call then asks for changes after this generation.
                    snapshotSession.SetExtendedProperty(viewSnapshotName, snaphotChangePropertyName, $"{paramSessionUid.Value}:{paramGeneration.Value}");
                    return models;
                }
                else
                {
                    //important to not use generateAlways: true here because it will regenerate query tables, instead of letting generateAuto time window handle it
                    if (models == null)
                    {
                        models = snapshotMgr.GetQueryResults(queryContext, generateAlways, generateAuto);
                    }
                    return models;
                }
            }
            // Snapshots are disabled, so the unevaluated caller query is returned.
            return query;
        }

        /// <summary>
        /// Gets model provided from query function or session snapshot based on query context.
        /// </summary>
        /// <param name="query"></param>
        /// <param name="queryContext"></param>
        /// <param name="generateAlways"></param>
        /// <typeparam name="TModel"></typeparam>
        /// <param name="generateAuto"></param>
        public IEnumerable<TModel> GetQuerySnapshot<TModel>(IEnumerable<TModel> query, string queryContext = null, bool generateAlways = false, bool generateAuto = true)
        {
            // Same fallback as above: a disabled context returns the query unchanged.
            if (IsSnapshotEnabled(queryContext))
            {
                QuerySnapshotManager<TModel> snapshotMgr = GetSnapshotManager(query, queryContext);
                return snapshotMgr.GetQueryResults(queryContext, generateAlways, generateAuto);
            }
            return query;
        }

        /// <summary>
        /// Updates existing model snapshot for specified query context using additional keys.
        /// </summary>
        /// <param name="keys"></param>
        /// <param name="query"></param>
        /// <param name="queryContext"></param>
        /// <param name="generateAlways"></param>
        /// <typeparam name="TModel"></typeparam>
        /// <param name="generateAuto"></param>
        public IEnumerable<TModel> UpdateQuerySnapshot<TModel>(IEnumerable keys, IEnumerable<TModel> query, string queryContext = null, bool generateAlways = false, bool generateAuto = true)
        {
            // Keys are applied only when snapshots are enabled. Otherwise the caller's query is
            // returned and the keys are ignored.
            if (IsSnapshotEnabled(queryContext))
            {
                QuerySnapshotManager<TModel> snapshotMgr = GetSnapshotManager(query, queryContext);
                return snapshotMgr.UpdateSnapshot(keys, queryContext, generateAlways, generateAuto);
            }
            return query;
        }

        /// <summary>
        /// Deletes model snapshot for specified query context.
        /// </summary>
        /// <param name="queryContext"></param>
        public void DeleteSnapshot(string queryContext = null)
        {
            // Not gated by IsSnapshotEnabled, so the snapshot is deleted even if snapshots are now
            // off for the context. No query is needed, hence null with object.
            QuerySnapshotManager<object> snapshotMgr = GetSnapshotManager<object>(null, queryContext);
            snapshotMgr.DeleteSnapshot(queryContext);
        }

        #endregion
        #region View Persistence Methods

        /// <summary>
        /// Gets saved view attributes, such as title, description, url, and access, for the specified view ID. Throws <see cref="DBConcurrencyException"/> if the view is found but is not accessible for the current context. This approach will also hide the view and its attributes from a user whose current context can't access it.
        /// </summary>
        /// <remarks>
        /// Because saved views are created and maintained by Core and Core determines the structure of the object, we can't directly map to <see cref="SavedViewInfo"/> like we typically would. Instead, the mapping occurs explicitly in this method.
        /// </remarks>
        /// <param name="viewId">The unique ID for the saved view.</param>
        public SavedViewInfo GetSavedViewInfo(int viewId)
        {
            // Needs a live request. HttpContext.Current is null outside one.
            var httpContext = HttpContext.Current.Wrapper();

            ComplianceSavedSearchCurrentUser savedViewCurrentUser = Session.EnsureObjectByKey<ComplianceSavedSearchCurrentUser>(viewId);

            SavedViewInfo result = new SavedViewInfo
            {
                ViewId = viewId,
                Title = savedViewCurrentUser.SearchName,
                Description = savedViewCurrentUser.Description ?? String.Empty,
                ViewUrl = savedViewCurrentUser.SavedSearchLink,
                FolderId = savedViewCurrentUser.ComplianceSearchFolderID,
                Access = (savedViewCurrentUser.RestrictedAccessTypeID == (int)RestrictedAccessType.Public) ? SavedViewAccess.Public : SavedViewAccess.Private,
                SettingsContext = httpContext.GetRequestItem(items => items.ControllerData).SettingsContext,
                FilterParamsJson = savedViewCurrentUser.SavedSearchFilter
            };

            // Only the creator may read a private view. Any stored access type other than Public
            // is mapped to Private, so it is owner-only.
            bool accessDenied = (result.Access == SavedViewAccess.Private) ? savedViewCurrentUser.CreatedByOperatorID != HttpContext.Current.Wrapper().GetOperatorID() : false;
            if (accessDenied)
                throw new DBConcurrencyException();

            return result;
        }

        /// <summary>
        /// Saves a view to the database.
        /// </summary>
        public SavedViewInfo SaveView(SavedViewInfo viewInfo)
        {
            Ensure.ArgumentNotNull("viewInfo", viewInfo);
            Ensure.ArgumentNotNull("viewInfo.ViewUrl", viewInfo.ViewUrl);

            ComplianceSavedSearch savedView = null;
            if (viewInfo.IsNew)
            {
                savedView = new ComplianceSavedSearch();
            }
            else
            {
                savedView = Session.EnsureObjectByKey<ComplianceSavedSearch>(viewInfo.ViewId.Value);
            }
            // A new view never counts as not owned, so creating a private view always passes the
            // owner check.
            bool notOwner = !viewInfo.IsNew && savedView.CreatedByOperatorID != HttpContext.Current.Wrapper().GetOperatorID();
            bool storedPrivate = !viewInfo.IsNew && savedView.RestrictedAccessTypeID != (int)RestrictedAccessType.Public;
            // Private target: the caller must own the view. Public target: the caller needs the
            // CMViews "modify" right. A view already stored as private stays owner-only even when
            // it is being made public.
            bool accessDenied = (viewInfo.Access == SavedViewAccess.Private) ? notOwner : !AccessRightHelper.HasAccess("CMViews", "modify");
            if (storedPrivate && notOwner)
                accessDenied = true;
            if (accessDenied)
                throw new DBConcurrencyException();

            // Captured before SavedSearchFilter is serialised below, so the saved JSON includes
            // the operator's current grid layout for this settings context.
            string gridLayout = m_SystemSettings.GetOperatorSetting(keys => keys.GridLayout, contextKey: viewInfo.SettingsContext);
            viewInfo.SetFilterParam(keys => keys.GridLayout, gridLayout);

            // false is used when the operator has no stored value.
            var showNotificationsOnly = m_SystemSettings.GetOperatorSetting(keys => keys.ShowNotificationsOnly, false, contextKey: viewInfo.SettingsContext);
            viewInfo.SetFilterParam(keys => keys.ShowNotificationsOnly, showNotificationsOnly);

            savedView.ComplianceSearchTypeID = ((ICoreTables)DatabaseLayer).ComplianceSearchType.GetByTypeName("Custom").ComplianceSearchTypeID;
            savedView.SearchName = viewInfo.Title;
            savedView.Description = viewInfo.Description;
            // The creator is set only on insert, so the ownership checks above keep the original
            // owner.
            if (viewInfo.IsNew)
                savedView.CreatedByOperatorID = HttpContext.Current.Wrapper().GetOperatorID();

            savedView.RestrictedAccessTypeID = (viewInfo.Access == SavedViewAccess.Public) ? (int)RestrictedAccessType.Public : (int)RestrictedAccessType.Private;
            savedView.SavedSearchLink = Conversion.UrlAppendParameter(viewInfo.ViewUrl, "_viewId", null);
            savedView.SavedSearchFilter = Conversion.ToJSON(viewInfo.FilterParams, true);

            // When no folder is given, the view is placed in the folder with system ID -1017. That
            // ID is written back into viewInfo below.
            if (viewInfo.FolderId.HasValue)
                savedView.ComplianceSearchFolderID = viewInfo.FolderId.Value;
            else
                savedView.ComplianceSearchFolderID = Session.EnsureObjectByField<ComplianceSearchFolder>("ComplianceSearchFolderSystemID", -1017).ComplianceSearchFolderID;

            Session.Save(savedView);

            // Read after Save, so a new view returns its generated key.
            viewInfo.ViewId = savedView.ComplianceSavedSearchID;
            viewInfo.FolderId = savedView.ComplianceSearchFolderID;
            return viewInfo;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Returns true if model snapshotting is enabled.
        /// </summary>
        /// <param name="queryContext"></param>
        public bool IsSnapshotEnabled(string queryContext = null)
        {
            return DoesQueryContextMatch(ConfigurationManager.AppSettings["SnapshotViewsEnabled"], queryContext);
        }
        public bool IsChangeTrackingSnapshot(string queryContext = null)
        {
            return DoesQueryContextMatch(ConfigurationManager.AppSettings["SnapshotChangeTracking"], queryContext);
        }
        private bool IsOptimizedSnapshot(string queryContext = null)
        {
            return DoesQueryContextMatch(ConfigurationManager.AppSettings["SnapshotOptimizeEnabled"], queryContext);
        }
        private int GetSnapshotRecycleSeconds()
        {
            int recycleSeconds = 0;
            // Unset or non-numeric gives 3600, and negatives become 0. For example, "900" gives
            // 900, "-5" gives 0 and "abc" gives 3600.
            if (int.TryParse(ConfigurationManager.AppSettings["SnapshotRecycleSeconds"], out recycleSeconds))
                return Math.Max(recycleSeconds, 0);
            return 3600;
        }

        /// <summary>
        /// Determines whether a given query context matches with prefixes.
        /// </summary>
        /// <param name="prefixes"></param>
        /// <param name="queryContext"></param>
        private bool DoesQueryContextMatch(string prefixes, string queryContext = null)
        {
            string fullQueryContext = QuerySnapshotManagerBase<object>.GetFullQueryContext(queryContext);
            // Cached per setting value plus full context, so a changed setting value produces a
            // different key.
            return DependencyResolver.Current.EnsureService<Cache>().Get(prefixes + '|' + fullQueryContext, () =>
            {
                bool alwaysMatches = false;
                // "true" or "false" decides for every context.
                if (bool.TryParse(prefixes, out alwaysMatches))
                {
                    return alwaysMatches;
                }
                else if (!string.IsNullOrWhiteSpace(prefixes))
                {
                    // Items are ';'-separated prefixes, and a leading '-' excludes. With
                    // "Reports;-Reports.Old", "Reports.Daily" matches and "Reports.Old.X" and
                    // "Other" do not. Matching is case-sensitive.
                    string[] items = prefixes.Split(';').Where(val => !string.IsNullOrWhiteSpace(val)).Select(val => val.Trim()).ToArray();
                    // With only exclusions, everything not excluded matches. An empty item list
                    // (for example ";") also matches everything, because All is true on an empty
                    // list.
                    bool allExclusion = items.All(val => val.StartsWith("-"));
                    bool matchedInclusion = allExclusion || items.Any(val => fullQueryContext.StartsWith(val));
                    bool matchedExclusion = items.Any(val => val.StartsWith("-") && fullQueryContext.StartsWith(val.TrimStart('-').Trim()));
                    return matchedInclusion && !matchedExclusion;
                }
                // A null or blank setting enables every context.
                return true;
            });
        }

        /// <summary>
        /// Gets snapshot manager for specified query.
        /// </summary>
        private QuerySnapshotManager<TModel> GetSnapshotManager<TModel>(IEnumerable<TModel> query, string queryContext)
        {
            // The optimize flag and recycle seconds are read again from configuration for every
            // manager.
            return DependencyResolver.Current.GetService<QuerySnapshotManager<TModel>.Factory>()(query, IsOptimizedSnapshot(queryContext), GetSnapshotRecycleSeconds());
        }

        #endregion
    }
}
