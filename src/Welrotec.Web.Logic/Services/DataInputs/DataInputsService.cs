namespace Welrotec.Web.Logic.Services.DataInputs
{
    using Welrotec.Broker.Connections;
    using Welrotec.Web.Core;
    using Welrotec.Web.Core.Caching;
    using Welrotec.Web.Data.ViewModels;
    using Welrotec.Web.Data.ViewModels.DataFeeds;
    using Welrotec.Web.Data.ViewModels.LicensingSettings;
    using Welrotec.Web.Logic.Services.BatchProcesses;
    using Welrotec.Web.Logic.Services.SystemSettings;
    using GalveTix.Compliance.Database.API;
    using GalveTix.Compliance.Database.Impl;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Security;
    using System.Web.Mvc;

    /// <summary>
    /// Provides services related to data inputs.
    /// </summary>
    public class DataInputsService : LogicServiceBase<IDataInputsService>, IDataInputsService
    {
        private IBatchProcessService m_batchProcessService;

        private ISystemSettingsService m_systemSettings;

        private IComplianceDatabaseLayer m_complDatabaseLayer;

        /// <summary>
        /// GetAllFeeds excludes feeds whose FeedType equals this value or the TDS value below.
        /// </summary>
        private const string c_FnmpDataWarehouse = "fnmpdatawarehouse";

        private const string c_TDSConnectionType = "TDS";

        private const string c_GalveTixConnectionType = "GalveTix";

        /// <summary>
        /// This is compared exactly with SourceType to find the connection that DeleteFeed and
        /// UpdateFeedStatus mirror into the tenant setting.
        /// </summary>
        private const string c_SaaSManagerConnection = "Welrotec SaaS Manager";

        /// <summary>
        /// Initializes a new instance of the <see cref="DataInputsService"/> class.
        /// </summary>
        /// <param name="databaseLayer">The database layer.</param>
        /// <param name="batchProcessService">The <see cref="IBatchProcessService"/> implementation.</param>
        /// <param name="systemSettings">The <see cref="ISystemSettingsService"/> implementation.</param>
        public DataInputsService(IComplianceDatabaseLayer databaseLayer, IBatchProcessService batchProcessService, ISystemSettingsService systemSettings)
            : base(databaseLayer)
        {
            Ensure.ArgumentNotNull<IBatchProcessService>("batchProcessService", batchProcessService);
            Ensure.ArgumentNotNull<ISystemSettingsService>("systemSettings", systemSettings);

            this.m_batchProcessService = batchProcessService;
            this.m_systemSettings = systemSettings;
            // The same database layer is handed to the base class and is also kept here for the
            // batch-process lookups.
            this.m_complDatabaseLayer = databaseLayer;
        }

        /// <summary>
        /// Gets all inventory connections.
        /// </summary>
        /// <returns>Enumeration of <see cref="InventoryDataFeedsModel"/>.</returns>
        public IEnumerable<InventoryDataFeedsModel> GetAllFeeds()
        {
            // This query is deferred, so every enumeration of the result runs it again and sets
            // the flags again. The Select returns the same instances with CanDelete and
            // CanChangeEnableState switched off for IM connections. Test connections, data
            // warehouse feeds and TDS feeds are never returned. Primary feeds come first, then the
            // rest by name.
            IEnumerable<InventoryDataFeedsModel> feeds = this.Session.Query<InventoryDataFeedsModel>()
                .Where(feed => !feed.TestConnection && feed.FeedType != c_FnmpDataWarehouse && feed.FeedType != c_TDSConnectionType)
                .OrderByDescending(feed => feed.IsPrimary)
                .ThenBy(feed => feed.Name)
                .AsEnumerable()
                .Select(x =>
                {
                    bool isIM = ComplianceConnection.IsIMConnection(x.IsRemote, x.ConnectionName, x.SourceType);
                    x.CanDelete = !isIM;
                    x.CanChangeEnableState = !isIM;
                    return x;
                });

            return feeds;
        }

        /// <summary>
        /// Gets a specific inventory feed by ID.
        /// </summary>
        /// <param name="id">The feed ID.</param>
        /// <returns><see cref="InventoryDataFeedsModel"/>.</returns>
        public InventoryDataFeedsModel GetFeed(int id)
        {
            // The ID is matched in memory after the full GetAllFeeds query. The result is null for
            // unknown IDs and also for feeds that GetAllFeeds excludes, such as test, data
            // warehouse and TDS connections.
            return this.GetAllFeeds().Where(m => m.Id == id).FirstOrDefault();
        }

        /// <summary>
        /// Gets a specific inventory connection display name based on the connection ID.
        /// </summary>
        /// <param name="connectionId">The ID of the connection.</param>
        /// <returns>InventoryConnectionNameModel.</returns>
        public InventoryConnectionNameModel GetConnectionNameModel(int connectionId)
        {
            // The connection ID must belong to a feed that GetAllFeeds returns, because the result
            // is dereferenced below without a null check.
            var dataModel = this.GetFeed(connectionId);

            return new InventoryConnectionNameModel()
            {
                BeaconName = dataModel.BeaconName,
                ConnectionName = dataModel.Name,
                ConnectionTypeID = dataModel.ConnectionTypeID,
                IsRemote = dataModel.IsRemote,
                LastImportDate = dataModel.LastImportEnded
            };
        }

        /// <summary>
        /// Gets the feed ID by connection string.
        /// </summary>
        /// <param name="feedType">Type of the feed.</param>
        /// <param name="connectionString">The connection string.</param>
        /// <returns>The ID of the feed or null if the feed is not found.</returns>
        [Cache(scope: CacheScope.SiteWide, durationInSeconds: 60, flags: CacheFlags.Filtered)]
        public int? GetFeedByConnectionString(string feedType, string connectionString)
        {
            // The attribute declares a site-wide cache of 60 seconds. A connection created or
            // removed within that window may not show up in the result yet.
            Ensure.ArgumentNotEmpty("feedType", feedType);
            Ensure.ArgumentNotEmpty("connectionString", connectionString);

            ComplianceConnection connection = this.DatabaseLayer.Procedures.GetComplianceConnectionByConnectionTypeAndConnectionString(feedType, connectionString);
            // If no connection matches the type and connection string, the result is null.
            return (connection != null) ? (int?)connection.ComplianceConnectionID : null;
        }

        /// <summary>
        /// Gets all InventoryConnection based on the parent Inventory Feed.
        /// </summary>
        /// <returns>Enumerable of all connections belong to the parent Inventory Feed.</returns>       
        public IEnumerable<BusinessImportDataFeedModel> GetBusinessImportFeed()
        {
            // ToList materializes the feeds so their summaries can be assigned. That costs one
            // extra summary query per feed.
            List<BusinessImportDataFeedModel> feed =
                this.Session.Query<BusinessImportDataFeedModel>().ToList();

            foreach (BusinessImportDataFeedModel f in feed)
            {
                f.LastCompletedResultSummary = this.GetBusinessImportObjectSummary(f.LastCompletedTaskID);
            }

            return feed;
        }

        /// <summary>
        /// Gets the business import object summary.
        /// </summary>
        /// <param name="executionID">The business import rejected records execution ID.</param>
        /// <returns>AMBOR Object Summary</returns>
        public IEnumerable<BusinessImportObjectResult> GetBusinessImportObjectSummary(int? executionID)
        {
            List<BusinessImportObjectResult> returnObject = new List<BusinessImportObjectResult>();

            if (executionID.HasValue)
            {
                // The override points the next query of this model type at the function result for
                // this execution ID, so it is set immediately before the query. With no execution
                // ID, an empty list is returned rather than null.
                this.Session.OverrideTableName<BusinessImportObjectResult>("Grid_BusinessImportObjectSummaryByExecutionID({0})", executionID.Value);
                returnObject = this.Session.Query<BusinessImportObjectResult>().ToList();
            }

            return returnObject;
        }

        /// <summary>
        /// Gets the business import view rejected records model.
        /// </summary>
        /// <param name="executionID">The business import rejected records execution ID.</param>
        /// <returns>BusinessImportViewRejectedRecordsModel</returns>
        public BusinessImportViewRejectedRecordsModel GetBusinessImportViewRejectedRecordsModel(int executionID)
        {
            BusinessImportViewRejectedRecordsModel businessImportDetailsInformation = new BusinessImportViewRejectedRecordsModel();

            TaskExecutionStatus taskExecutionStatus = this.DatabaseLayer.TaskExecutionStatus.GetByID(executionID);

            if (taskExecutionStatus != null)
            {
                string operatorLogin = taskExecutionStatus.OperatorLoginNullable ?? string.Empty;
                // Access needs either the CMAdvTasks execute right or a stored operator login that
                // equals the current user name, ignoring case. A null login is replaced with an
                // empty string so that Equals can be called on it.
                if (AccessRightHelper.HasAccess("CMAdvTasks", "execute") ||

                        // The user is viewing his own records. If this was a manual task, the only account with permissions to execute
                        // this task is the one that can view the details.
                    operatorLogin.Equals(GalveTix.Compliance.ComplianceIdentity.UserName, StringComparison.InvariantCultureIgnoreCase))
                {
                    businessImportDetailsInformation.BusinessImportName = taskExecutionStatus.TaskName;
                    businessImportDetailsInformation.LastRunDate = taskExecutionStatus.DateStarted;
                }
                else
                {
                    throw new SecurityException("You do not have permission to access this resource.");
                }
            }

            // The beacon lookup runs whether or not an execution status was found. With no status,
            // the model carries at most a beacon name, and the task name and date stay unset.
            Beacon beacon = this.DatabaseLayer.Procedures.BeaconGetByBusinessImportExecutionStatusID(executionID);
            if (beacon != null)
            {
                businessImportDetailsInformation.BeaconName = beacon.BeaconName;
            }

            return businessImportDetailsInformation;
        }

        /// <summary>
        /// Gets the business import rejected records.
        /// </summary>
        /// <param name="executionID">The business import rejected records execution ID.</param>
        /// <returns>BusinessImportRejectedRecordModel</returns>
        public IQueryable<BusinessImportRejectedRecordModel> GetBusinessImportRejectedRecords(int executionID)
        {
            // The override is applied now, but the returned IQueryable runs only when the caller
            // enumerates it.
            this.Session.OverrideTableName<BusinessImportRejectedRecordModel>("Grid_BusinessImportRejectedRecordsByExecutionID({0})", executionID);
            return this.Session.Query<BusinessImportRejectedRecordModel>();
        }

        /// <summary>
        /// Deletes the feed.
        /// </summary>
        /// <param name="id">The feed id.</param>
        public void DeleteFeed(int id)
        {
            //if this is a cloud configuration, check if the configuration for the Welrotec SaaS Manager Connection. If it is, disable the Cloud connection setting.
            if (ActionsFactory.TenantActions.IsCloudConfiguration())
            {
                // Only the first connection with the SaaS Manager source type is compared with the
                // ID being deleted. The tenant setting and the baseApiUrl parameter are changed
                // before the delete procedure runs, and not in the same transaction as it.
                var connection = this.Session.Query<ComplianceConnection>().Where(c => c.SourceType == c_SaaSManagerConnection).FirstOrDefault();
                if (connection != null)
                {
                    if (connection.ComplianceConnectionID == id)
                    {
                        // The setting is assumed to exist, because its value is assigned without a
                        // null check.
                        var defSetting = this.DatabaseLayer.ComplianceTenantSetting.GetBySettingNameID(224);
                        defSetting.SettingValue = "0";
                        this.DatabaseLayer.Save(defSetting);

                        this.DatabaseLayer.ComplianceConnectionParameter.RemoveByComplianceConnectionIDName(id, "baseApiUrl");
                    }
                }
            }

            // The delete procedure runs for every ID, whether or not the configuration is
            // cloud-based.
            this.Session.ExecuteSproc("dbo.ComplianceConnectionDeleteForComplianceConnectionID", new DevExpress.Data.Filtering.OperandValue(id));
        }

        /// <summary>
        /// Selects the given feed as the only primary feed of that inventory source type.
        /// </summary>
        /// <param name="id">The feed id.</param>
        public void SetPrimaryConnection(int id)
        {
            // The procedure's changes are committed only if it completes. Any exception rolls them
            // back and is rethrown unchanged.
            this.Session.BeginTransaction();
            try
            {
                this.Session.ExecuteSproc("dbo.ComplianceConnectionSetPrimaryConnection", new DevExpress.Data.Filtering.OperandValue() { Value = id });
                this.Session.CommitTransaction();
            }
            catch
            {
                this.Session.RollbackTransaction();
                throw;
            }
        }

        /// <summary>
        /// Updates the state of the inventory connection.
        /// </summary>
        /// <param name="id">The inventory connection id.</param>
        /// <param name="enabled">State of connection.</param>
        public void UpdateFeedStatus(int id, bool enabled)
        {
            // The ID must refer to an existing connection, because GetByID's result is used
            // directly. The connection is saved before the cloud setting is mirrored.
            var feed = this.DatabaseLayer.ComplianceConnection.GetByID(id);
            feed.Enabled = enabled;
            this.DatabaseLayer.ComplianceConnection.Save(feed);

            //if this is a cloud configuration, check if the configuration for the Welrotec SaaS Manager Connection. If it is, enable the Cloud connection setting.
            if (ActionsFactory.TenantActions.IsCloudConfiguration())
            {
                var connection = this.Session.Query<ComplianceConnection>().Where(c => c.SourceType == c_SaaSManagerConnection).FirstOrDefault();
                if (connection != null)
                {
                    if (connection.ComplianceConnectionID == id)
                    {
                        var defSetting = this.DatabaseLayer.ComplianceTenantSetting.GetBySettingNameID(224);
                        // In a cloud configuration the tenant setting follows the enabled flag of
                        // the SaaS Manager connection: "1" when enabled and "0" when disabled.
                        defSetting.SettingValue = enabled ? "1" : "0";
                        this.DatabaseLayer.Save(defSetting);
                    }
                }
            }
        }

        /// <summary>
        /// Gets the license reconciliation status.
        /// </summary>
        /// <returns>
        /// Reconcile Status Model.
        /// </returns>
        public ReconcileStatusModel GetLicenseReconciliationStatus()
        {
            // The service is resolved through the MVC dependency resolver at call time rather than
            // taken from m_systemSettings.
            var systemSettingsService = DependencyResolver.Current.GetService<ISystemSettingsService>();
            // The measurement with the highest ID among the non-partial ones is treated as the
            // latest.
            var licenseMeasurement = this.Session.Query<LicenseMeasurement>()
                .Where(me => !me.IsPartial)
                .OrderByDescending(me => me.LicenseMeasurementID)
                .FirstOrDefault();

            ReconcileStatusModel model;
            if (licenseMeasurement != null)
            {
                // LastCompleted stays null while the measurement has no end time. Otherwise it is
                // converted from UTC, like LastStarted.
                model = new ReconcileStatusModel()
                {
                    ReconcileId = licenseMeasurement.LicenseMeasurementID,
                    LastStarted = systemSettingsService.ConvertToOperatorTimeZoneFromUTC(licenseMeasurement.MeasurementTime),
                    LastCompleted = licenseMeasurement.IsMeasurementEndTimeNull ? licenseMeasurement.MeasurementEndTimeNullable : systemSettingsService.ConvertToOperatorTimeZoneFromUTC(licenseMeasurement.MeasurementEndTime),
                    Status = licenseMeasurement.Success
                };
            }
            else
            {
                model = new ReconcileStatusModel();
            }

            // Max over the nullable dates gives null when no run has an applied date. The HasValue
            // check below depends on that.
            DateTime? lastUpdatedDate = this.Session.Query<ImporterRun>().Where(run => run.ImportSourcesAppliedDateNullable != default(DateTime?)).Select(run => run.ImportSourcesAppliedDateNullable).Max();
            if (lastUpdatedDate.HasValue)
            {
                model.InventoryLastApplied = systemSettingsService.ConvertToOperatorTimeZoneFromUTC(lastUpdatedDate.Value);
            }

            model.HasPendingReconcile = this.HasPendingLicenseReconcile();
            return model;
        }

        /// <summary>
        /// Checks if there is a license reconcile process already running
        /// </summary>
        /// <returns><c>true</c> if there is a pending license reconcile process, <c>false</c> otherwise</returns>
        public bool HasPendingLicenseReconcile()
        {
            // A pending execution of any of these process types counts as a pending license
            // reconcile.
            int[] processTypes = new int[] { 1, 23, 5 };
            return this.m_batchProcessService.HasPendingProcessExecution(processTypes);
        }

        /// <summary>
        /// Requests the license reconcile.
        /// </summary>
        /// <param name="updateInventory">if set to <c>true</c> [update inventory].</param>
        /// <param name="publisher">The optional publisher to restrict the reconcile to.</param>
        /// <returns>The batch process id.</returns>
        public Guid RequestLicenseReconcile(bool updateInventory, string publisher = null)
        {
            // When updateInventory is true, an inventory import is requested instead of a plain
            // license reconcile.
            BatchProcessExecutionType type = BatchProcessExecutionType.LicenseReconcile;

            if (updateInventory)
            {
                type = BatchProcessExecutionType.InventoryImport;
            }

            // A null publisher and a blank or whitespace-only publisher both request an
            // unrestricted run. Only a publisher with visible characters adds the PublisherFilter
            // override.
            if (publisher == null)
            {
                return m_batchProcessService.Create(type, null, null);
            }
            else if (publisher.Trim() != String.Empty)
            {
                IDictionary<string, object> parameters = new Dictionary<string, object>();
                // Double quotes are removed so the value cannot end the quoted argument early. The
                // value is not trimmed. For example, the publisher ` My "Pub" ` becomes
                // `-overrideparams PublisherFilter=" My Pub "`.
                parameters.Add("Arguments", string.Format("-overrideparams PublisherFilter=\"{0}\"", publisher.Replace("\"", string.Empty)));

                return m_batchProcessService.Create(type, null, parameters);
            }
            else
            {
                return m_batchProcessService.Create(type, null, null);
            }
        }

        /// <summary>
        /// Gets the reconcile health.
        /// </summary>
        /// <returns>ReconcileHealthStatusModel</returns>
        [Cache(scope: CacheScope.Global, flags: CacheFlags.Filtered)]
        public ReconcileHealthStatusModel GetReconcileHealth()
        {
            // Single throws unless the query returns exactly one row. The attribute declares a
            // global cache, so the converted times are what later callers receive.
            ReconcileHealthStatusModel reconcileHealthStatus = this.Session.Query<ReconcileHealthStatusModel>().Single<ReconcileHealthStatusModel>();
            var service = DependencyResolver.Current.GetService<ISystemSettingsService>();

            // Only values that are present are converted from UTC to the operator time zone. Null
            // values are left as they are.
            reconcileHealthStatus.LastSuccessful = reconcileHealthStatus.LastSuccessful.HasValue ? service.ConvertToOperatorTimeZoneFromUTC(reconcileHealthStatus.LastSuccessful.Value) : reconcileHealthStatus.LastSuccessful;
            reconcileHealthStatus.LastCompleted = reconcileHealthStatus.LastCompleted.HasValue ? service.ConvertToOperatorTimeZoneFromUTC(reconcileHealthStatus.LastCompleted.Value) : reconcileHealthStatus.LastCompleted;

            return reconcileHealthStatus;
        }

        /// <summary>
        /// Loads the data to render the Data Inputs Grid page.
        /// </summary>
        /// <returns>DataInputsModel Model containing data specifis to the dataINputs grid page</returns>
        public DataInputsModel LoadModel()
        {
            // Passing afterUpload as false means each MostRecentImport is null when the current
            // user has no matching import.
            DataInputsModel removeMePleaseModel = new DataInputsModel();

            removeMePleaseModel.PurchaseOrderImport = new PurchaseOrderImportModel();
            removeMePleaseModel.EnterpriseGroupImport = new EnterpriseGroupImportModel();
            removeMePleaseModel.UserAssignmentImport = new UserAssignmentImportModel();
            removeMePleaseModel.PurchaseOrderImport.MostRecentImport = this.LoadMostRecentPurchaseOrderImportSummary(purchaseOrderFormatType: PurchaseOrderFormatType.Standard, afterUpload: false);
            removeMePleaseModel.PurchaseOrderImport.MostRecentIBMImport = this.LoadMostRecentPurchaseOrderImportSummary(purchaseOrderFormatType: PurchaseOrderFormatType.IBM, afterUpload: false);
            removeMePleaseModel.EnterpriseGroupImport.MostRecentImport = this.LoadMostRecentEnterpriseGroupImportSummary(afterUpload: false);
            removeMePleaseModel.UserAssignmentImport.MostRecentImport = this.LoadMostRecentUserAssignmentImportSummary(false);
            return removeMePleaseModel;
        }

        /// <summary>
        /// Get the summary information for the most recent user assignment import.
        /// </summary>
        /// <param name="afterUpload">If the method is called after an upload then default values will be returned where no results are available.</param>
        /// <returns>User Assignment Import Summary.</returns>
        public UserAssignmentImportSummaryModel LoadMostRecentUserAssignmentImportSummary(bool afterUpload = true)
        {
            UserAssignmentImportSummaryModel userAssignmentImportSummaryModel = null;
            // Only the current operator's most recent execution of this process type is
            // considered. Imports started by other operators never appear here.
            BatchProcessExecution mostRecentBatchProcessExecution = this.m_complDatabaseLayer.Procedures.GetMostRecentBatchProcessExecutionForOperatorLogin(GalveTix.Compliance.ComplianceIdentity.UserName, 4);
            if (mostRecentBatchProcessExecution != null)
            {
                UserAssignmentImportSummaryModel userAssignmentImportSummary = new UserAssignmentImportSummaryModel();
                userAssignmentImportSummary.ImportStartTime = mostRecentBatchProcessExecution.StartTime;
                userAssignmentImportSummary.ImportEndTime = mostRecentBatchProcessExecution.FinishTime;
                userAssignmentImportSummary.ImportError = mostRecentBatchProcessExecution.Output;
                // A return code of 0 counts as success, even while the import is still running.
                // ImportFinished only tells whether a finish time exists.
                userAssignmentImportSummary.ImportSucceeded = mostRecentBatchProcessExecution.ReturnCode == 0;
                userAssignmentImportSummary.ImportFinished = !mostRecentBatchProcessExecution.IsFinishTimeNull;
                userAssignmentImportSummary.OperatorLogin = mostRecentBatchProcessExecution.OperatorLogin;
                userAssignmentImportSummary.FileName = this.GetDataValue(mostRecentBatchProcessExecution.BatchProcessExecutionID, 1);

                userAssignmentImportSummaryModel = userAssignmentImportSummary;
            }
            else if (mostRecentBatchProcessExecution == null)
            {
                // The placeholder is built only after an upload. Its end time here is
                // DateTime.MaxValue, while the enterprise group and purchase order placeholders
                // use DateTime.Now.
                if (afterUpload)
                {
                    UserAssignmentImportSummaryModel summary = new UserAssignmentImportSummaryModel();
                    summary.ImportStartTime = DateTime.Now;
                    summary.ImportEndTime = DateTime.MaxValue;
                    summary.OperatorLogin = GalveTix.Compliance.ComplianceIdentity.UserName;
                    summary.FileName = string.Empty;
                    summary.ImportSucceeded = false;
                    summary.ImportFinished = false;
                    summary.ImportError = string.Empty;

                    userAssignmentImportSummaryModel = summary;
                }
            }

            return userAssignmentImportSummaryModel;
        }

        /// <summary>
        /// Get the summary information for the most recent enterprise group import.
        /// </summary>
        /// <param name="afterUpload">If the method is called after an upload then default values will be returned where no results are available.</param>
        /// <returns>Enterprise Group Import Summary.</returns>
        public EnterpriseGroupImportSummaryModel LoadMostRecentEnterpriseGroupImportSummary(bool afterUpload = true)
        {
            EnterpriseGroupImportSummaryModel EnterpriseGroupImportSummaryModel = null;
            // The current operator's most recent execution of this process type is used. The file
            // name comes from data name ID 1, as in the other import summaries.
            BatchProcessExecution mostRecentBatchProcessExecution = this.m_complDatabaseLayer.Procedures.GetMostRecentBatchProcessExecutionForOperatorLogin(GalveTix.Compliance.ComplianceIdentity.UserName, 3);
            if (mostRecentBatchProcessExecution != null)
            {
                EnterpriseGroupImportSummaryModel EnterpesriseGroupImportSummary = new EnterpriseGroupImportSummaryModel();
                EnterpesriseGroupImportSummary.ImportStartTime = mostRecentBatchProcessExecution.StartTime;
                EnterpesriseGroupImportSummary.ImportEndTime = mostRecentBatchProcessExecution.FinishTime;
                EnterpesriseGroupImportSummary.ImportError = mostRecentBatchProcessExecution.Output;
                EnterpesriseGroupImportSummary.ImportSucceeded = mostRecentBatchProcessExecution.ReturnCode == 0;
                EnterpesriseGroupImportSummary.ImportFinished = !mostRecentBatchProcessExecution.IsFinishTimeNull;
                EnterpesriseGroupImportSummary.OperatorLogin = mostRecentBatchProcessExecution.OperatorLogin;
                EnterpesriseGroupImportSummary.FileName = this.GetDataValue(mostRecentBatchProcessExecution.BatchProcessExecutionID, 1);

                EnterpriseGroupImportSummaryModel = EnterpesriseGroupImportSummary;
            }
            else if (mostRecentBatchProcessExecution == null)
            {
                // Without an execution, and outside an upload, the method returns null.
                if (afterUpload)
                {
                    EnterpriseGroupImportSummaryModel summary = new EnterpriseGroupImportSummaryModel();
                    summary.ImportStartTime = DateTime.Now;
                    summary.ImportEndTime = DateTime.Now;
                    summary.OperatorLogin = GalveTix.Compliance.ComplianceIdentity.UserName;
                    summary.FileName = string.Empty;
                    summary.ImportSucceeded = false;
                    summary.ImportFinished = false;
                    summary.ImportError = string.Empty;

                    EnterpriseGroupImportSummaryModel = summary;
                }
            }

            return EnterpriseGroupImportSummaryModel;
        }

        /// <summary>
        /// Get the summary information for the most recent purchase order import.
        /// </summary>
        /// <param name="purchaseOrderFormatType">The format type for the purchase order import.</param>
        /// <param name="afterUpload">If the method is called after an upload then default values will be returned where no results are available.</param>
        /// <returns>Purchase Order Import Summary.</returns>
        public PurchaseOrderImportSummaryModel LoadMostRecentPurchaseOrderImportSummary(PurchaseOrderFormatType purchaseOrderFormatType = PurchaseOrderFormatType.Standard, bool afterUpload = true)
        {
            PurchaseOrderImportSummaryModel purchaseOrderImportSummaryModel = this.LoadDataForPOImportResultsSummary(purchaseOrderFormatType);

            // Counts are filled only for a finished, successful import. A failed or still-running
            // import keeps the model's default counts. The summary procedure is assumed to return
            // a row, because its result is used without a null check.
            if (purchaseOrderImportSummaryModel != null && purchaseOrderImportSummaryModel.ImportFinished && purchaseOrderImportSummaryModel.ImportSucceeded)
            {
                // The counts are selected by the execution's start and end time window together
                // with its operator login.
                PurchaseOrderImportSummary purchaseOrderImportSummary = this.DatabaseLayer.Procedures.GetPurchaseOrderImportSummary(purchaseOrderImportSummaryModel.ImportStartTime, purchaseOrderImportSummaryModel.ImportEndTime, purchaseOrderImportSummaryModel.OperatorLogin);
                purchaseOrderImportSummaryModel.PurchaseOrderModifiedCount = purchaseOrderImportSummary.PurchaseOrderDetailCount;
                purchaseOrderImportSummaryModel.PurchaseOrderIssuesCount = purchaseOrderImportSummary.PurchaseOrderDetailAlertCount;
                purchaseOrderImportSummaryModel.LicenseModifiedCount = purchaseOrderImportSummary.SoftwareLicenseCount;
                purchaseOrderImportSummaryModel.LicenseIssuesCount = purchaseOrderImportSummary.SoftwareLicenseAlertCount;
                purchaseOrderImportSummaryModel.ProductEntitlementChangedCount = purchaseOrderImportSummary.SoftwareTitleCount;
                purchaseOrderImportSummaryModel.ProductEntitlementChangedIssuesCount = purchaseOrderImportSummary.SoftwareTitleAlertCount;
            }
            else if (purchaseOrderImportSummaryModel == null)
            {
                // A placeholder with zero counts is returned only after an upload. Otherwise a
                // missing import yields null.
                if (afterUpload)
                {
                    PurchaseOrderImportSummaryModel summary = new PurchaseOrderImportSummaryModel();
                    summary.ImportStartTime = DateTime.Now;
                    summary.ImportEndTime = DateTime.Now;
                    summary.OperatorLogin = GalveTix.Compliance.ComplianceIdentity.UserName;
                    summary.FileName = string.Empty;
                    summary.ImportSucceeded = false;
                    summary.ImportFinished = false;
                    summary.ImportError = string.Empty;
                    summary.PurchaseOrderModifiedCount = 0;
                    summary.PurchaseOrderIssuesCount = 0;
                    summary.LicenseModifiedCount = 0;
                    summary.LicenseIssuesCount = 0;
                    summary.ProductEntitlementChangedCount = 0;
                    summary.ProductEntitlementChangedIssuesCount = 0;
                    summary.PreviousComplianceCalcultionTime = TimeSpan.Zero;
                    summary.PurchaseOrderFormatType = (int)purchaseOrderFormatType;

                    purchaseOrderImportSummaryModel = summary;
                }
            }

            return purchaseOrderImportSummaryModel;
        }

        /// <summary>
        /// Get the Purchase Order Result Summary data
        /// </summary>
        /// <param name="purchaseOrderFormatType">The format type for the purchase order import.</param>
        /// <returns>Load Data for PO Import Results Summary.</returns>
        private PurchaseOrderImportSummaryModel LoadDataForPOImportResultsSummary(PurchaseOrderFormatType purchaseOrderFormatType = PurchaseOrderFormatType.Standard)
        {
            PurchaseOrderImportSummaryModel purchaseOrderImportSummaryModel = null;

            BatchProcessExecution mostRecentBatchProcessExecution = null;

            // Standard and IBM imports are looked up under separate process types. Any other
            // format type leaves the execution null, so the method returns null.
            if (purchaseOrderFormatType == PurchaseOrderFormatType.Standard)
            {
                mostRecentBatchProcessExecution = this.m_complDatabaseLayer.Procedures.GetMostRecentBatchProcessExecutionForOperatorLogin(GalveTix.Compliance.ComplianceIdentity.UserName, 2);
            }
            else if (purchaseOrderFormatType == PurchaseOrderFormatType.IBM)
            {
                // This is used for the IBM import an IBM import has its own type - the Standard import is therefore now back to exclusively being the Standard import
                mostRecentBatchProcessExecution = this.m_complDatabaseLayer.Procedures.GetMostRecentBatchProcessExecutionForOperatorLogin(GalveTix.Compliance.ComplianceIdentity.UserName, 17);
            }

            if (mostRecentBatchProcessExecution != null)
            {
                PurchaseOrderImportSummaryModel purchaseOrderImportSummary = new PurchaseOrderImportSummaryModel();

                purchaseOrderImportSummary.ImportStartTime = mostRecentBatchProcessExecution.StartTime;
                purchaseOrderImportSummary.ImportEndTime = mostRecentBatchProcessExecution.FinishTime;
                purchaseOrderImportSummary.ImportError = mostRecentBatchProcessExecution.Output;
                purchaseOrderImportSummary.ImportSucceeded = mostRecentBatchProcessExecution.ReturnCode == 0;
                purchaseOrderImportSummary.ImportFinished = !mostRecentBatchProcessExecution.IsFinishTimeNull;
                purchaseOrderImportSummary.OperatorLogin = mostRecentBatchProcessExecution.OperatorLogin;
                // The requested format type is stored on the model so callers can tell the
                // Standard and IBM summaries apart.
                purchaseOrderImportSummary.PurchaseOrderFormatType = (int)purchaseOrderFormatType;

                purchaseOrderImportSummary.FileName = this.GetDataValue(mostRecentBatchProcessExecution.BatchProcessExecutionID, 1);
                purchaseOrderImportSummaryModel = purchaseOrderImportSummary;
            }

            return purchaseOrderImportSummaryModel;
        }

        /// <summary>
        /// Gets a summary of validation issues.
        /// </summary>
        /// <param name="complianceConnectionID">The unique identifier of the compliance connection to view validation issues against the inventory for.</param>
        /// <returns>The list of validation issues.</returns>
        public IEnumerable<DataFeedValidationIssueModel> GetValidationIssuesForConnection(int complianceConnectionID)
        {
            this.Session.OverrideTableName<DataFeedValidationIssueModel>("Grid_DataFeedValidationIssue({0})", complianceConnectionID);
            return this.Session.Query<DataFeedValidationIssueModel>().ToList();
        }

        /// <summary>
        /// Gets the status of Process Import tasks scheduled to run inventory beacons.
        /// </summary>
        public ProcessImportsStatusModel GetProcessImportsStatus()
        {
            // Only the first row is used. When there is no row, an empty model is returned without
            // any time conversion.
            ProcessImportsStatusModel result = this.Session.Query<ProcessImportsStatusModel>().FirstOrDefault();
            if (result == null)
            {
                result = new ProcessImportsStatusModel();
            }
            else
            {
                if (result.LastCompleted != null)
                {
                    // These times are converted from server local time, not from UTC as the
                    // reconcile status times are.
                    result.LastCompleted = this.m_systemSettings.ConvertToOperatorTimeZoneFromLocal(result.LastCompleted.Value);
                }
                if (result.LastStarted != null)
                {
                    result.LastStarted = this.m_systemSettings.ConvertToOperatorTimeZoneFromLocal(result.LastStarted.Value);
                }
            }

            return result;
        }

        /// <summary>
        /// Determines whether there are any Process Import tasks scheduled to run inventory beacons.
        /// </summary>
        public bool HasPendingProcessImports()
        {
            ProcessImportsStatusModel result = this.Session.Query<ProcessImportsStatusModel>().FirstOrDefault();
            // With no status row, this reports that no process imports are pending.
            return result == null ? false : result.HasPendingProcessImports;
        }

        /// <summary>
        /// Requests a business adapter import.
        /// </summary>
        public void RequestBusinessAdapterImport()
        {
            // The batch process ID returned by Create is discarded.
            this.m_batchProcessService.Create(BatchProcessExecutionType.BusinessAdapterImport, null, null);
        }

        /// <summary>
        /// Gets the Download Agent / Beacon model data.
        /// </summary>
        public DownloadBeaconModel GetDownloadBeaconModel()
        {
            DownloadBeaconModel model = new DownloadBeaconModel();
            model.SelectedBeaconVersion = -1;

            return model;
        }

        /// <summary>
        /// Gets the URL to the Beacon Release Notes.
        /// </summary>
        public string GetBeaconReleaseNotesUrl()
        {
            // A missing setting gives an empty string. An existing setting returns its value
            // unchanged.
            var releaseNotesUrlSetting = this.DatabaseLayer.ComplianceSetting.GetByID(152);

            if (releaseNotesUrlSetting == null)
            {
                return string.Empty;
            }
            else
            {
                return releaseNotesUrlSetting.SettingValue;
            }
        }

        /// <summary>
        /// Gets the manual Agent download path.
        /// </summary>
        public string GetManualAgentDownloadPath(int? packageID)
        {
            // Returns null when no package has the given ID.
            return this.Session.Query<AvailablePackage>().Where(ap => ap.AvailablePackageID == packageID).Select(ap => ap.WebUIRelativeURL).FirstOrDefault();
        }

        /// <summary>
        /// Gets the data value from the batch process script.
        /// </summary>
        /// <param name="batchProcessExecutionID">The batch process execution id.</param>
        /// <param name="batchProcessExecutionDataNameID">The data name id.</param>
        private string GetDataValue(int batchProcessExecutionID, int batchProcessExecutionDataNameID)
        {
            // All data rows of the execution are loaded and then filtered in memory by data name
            // ID.
            BatchProcessExecutionDataCollection data = this.m_complDatabaseLayer.BatchProcessExecutionData.GetAllByBatchProcessExecutionID(batchProcessExecutionID);
            BatchProcessExecutionData path = data.Where(data2 => data2.BatchProcessExecutionDataNameID == batchProcessExecutionDataNameID).FirstOrDefault();

            // Returns an empty string rather than null when the execution has no row with this
            // data name ID.
            if (path != null)
            {
                return path.DataValue;
            }
            else
            {
                return string.Empty;
            }
        }
    }
}
