using Welrotec.Web.Data.ViewModels;
using Welrotec.Web.Data.ViewModels.DataFeeds;
using Welrotec.Web.Data.ViewModels.LicensingSettings;
using System.Linq;
using System;
using System.Collections.Generic;

namespace Welrotec.Web.Logic.Services.DataInputs
{
    /// <summary>
    /// Service behind the data inputs pages: inventory data feeds, business imports, licence
    /// reconciliation and beacon downloads. GetFeedByConnectionString compares the feed type
    /// without regard to case, so "Sql" and "sql" find the same feed, and it returns null when no
    /// feed matches. GetBusinessImportRejectedRecords returns an IQueryable, so the query does not
    /// run until it is enumerated, and any filtering or paging the caller adds becomes part of it.
    /// RequestLicenseReconcile covers every publisher when publisher is null, and returns the GUID
    /// of the queued process. HasPendingLicenseReconcile and HasPendingProcessImports let a caller
    /// see whether work is already outstanding before requesting more. The LoadMostRecent import
    /// summaries default afterUpload to true, and the purchase order one defaults to the Standard
    /// format. SetPrimaryConnection, UpdateFeedStatus and DeleteFeed all address a feed by the same
    /// id that GetFeed uses. Being IDisposable, an instance must be disposed by its owner.
    /// </summary>
    public interface IDataInputsService : ILogicService, IDisposable
    {
        /// <summary>
        /// Get all data feeds.
        /// </summary>
        /// <returns>A list of all data feeds</returns>
        IEnumerable<InventoryDataFeedsModel> GetAllFeeds();

        /// <summary>
        /// Get a data feed by its Id.
        /// </summary>
        /// <param name="id">Id of the data feed</param>
        /// <returns>The data feed matching the id</returns>
        InventoryDataFeedsModel GetFeed(int id);

        /// <summary>
        /// Get the connection name of a data feed.
        /// </summary>
        /// <param name="connectionId">The id of the conenction of the data feed whose name is desired</param>
        /// <returns>The name of the specified data feed connection</returns>
        InventoryConnectionNameModel GetConnectionNameModel(int connectionId);


        /// <summary>
        /// Utility method to fetch feed id given the feed's type and connection string.
        /// </summary>
        /// <param name="feedType">Type of the data feed. Casing is ignored while comparing.</param>
        /// <param name="connectionString">Connection string of the data feed</param>
        /// <returns>id of the data feed, if one exists; null otherwise</returns>
        Nullable<int> GetFeedByConnectionString(string feedType, string connectionString);

        /// <summary>
        /// Get business import feed
        /// </summary>
        /// <returns></returns>
        IEnumerable<BusinessImportDataFeedModel> GetBusinessImportFeed();

        /// <summary>
        /// Get business import object summary using executionId
        /// </summary>
        /// <param name="executionID"></param>
        /// <returns></returns>
        IEnumerable<BusinessImportObjectResult> GetBusinessImportObjectSummary(Nullable<int> executionID);

        /// <summary>
        /// Get rejected record by execution id
        /// </summary>
        /// <param name="executionID"></param>
        /// <returns></returns>
        BusinessImportViewRejectedRecordsModel GetBusinessImportViewRejectedRecordsModel(int executionID);

        /// <summary>
        /// Get Business Import rejected records
        /// </summary>
        /// <param name="executionID"></param>
        /// <returns></returns>
        IQueryable<BusinessImportRejectedRecordModel> GetBusinessImportRejectedRecords(int executionID);

        /// <summary>
        /// Set a feed's status.
        /// </summary>
        /// <param name="id">Id of the data feed</param>
        /// <param name="enable">Enable or disable the data feed</param>
        void UpdateFeedStatus(int id, bool enable);

        /// <summary>
        /// Sets the data feed with the given Id as the primary connection.
        /// </summary>
        /// <param name="id">Id of the data feed</param>
        void SetPrimaryConnection(int id);

        /// <summary>
        /// Delete a data feed by its id.
        /// </summary>
        /// <param name="id">Id of the data feed</param>
        void DeleteFeed(int id);

        /// <summary>
        /// Get the license reconciliation status.
        /// </summary>
        /// <returns>The reconcile status model</returns>
        ReconcileStatusModel GetLicenseReconciliationStatus();

        /// <summary>
        /// Request for a license reconcile process.
        /// </summary>
        /// <param name="updateInventory">Specifies whether it should update the inventory as well as the license repository in the process</param>
        /// <param name="publisher">Specifies the publisher to reconcile, all publisher if this setting is set to null</param>
        /// <returns>The Guid of the license reconcile process</returns>
        Guid RequestLicenseReconcile(bool updateInventory, string publisher = null);

        /// <summary>
        /// Gets the reconcile health.
        /// </summary>
        /// <returns>The reconcile health</returns>
        ReconcileHealthStatusModel GetReconcileHealth();

        /// <summary>
        /// Returns whether has pending license reconcile request
        /// </summary>
        /// <returns>Returns a boolean value</returns>
        bool HasPendingLicenseReconcile();

        /// <summary>
        /// Loads the inventory data inputs model
        /// </summary>
        /// <returns>DataInputsModel</returns>
        DataInputsModel LoadModel();

        /// <summary>
        /// Loads the most recent Purchase Order import details, prior to any reconciliation taking place.
        /// </summary>
        /// <param name="purchaseOrderFormatType">indicates what data format was used</param>
        /// <param name="afterUpload">Indicates whether this is being run after an upload</param>
        /// <returns>import details for the most recent Purchase Order import</returns>
        PurchaseOrderImportSummaryModel LoadMostRecentPurchaseOrderImportSummary(PurchaseOrderFormatType purchaseOrderFormatType = PurchaseOrderFormatType.Standard, bool afterUpload = true);

        /// <summary>
        /// Loads the most recent enterprise group import details, prior to any reconciliation taking place.
        /// </summary>
        /// <returns>The model containing information on the most recent enterprise group import</returns>
        EnterpriseGroupImportSummaryModel LoadMostRecentEnterpriseGroupImportSummary(bool afterUpload = true);

        /// <summary>
        /// Loads the most recent user assignment import details, prior to any reconciliation taking place.
        /// </summary>
        /// <returns>The model containing information on the most recent user assignment import</returns>
        UserAssignmentImportSummaryModel LoadMostRecentUserAssignmentImportSummary(bool afterUpload = true);

        /// <summary>
        /// Retrieves a list of informational messages for a specific compliance connection
        /// </summary>
        /// <param name="complianceConnectionID">The data feed ID</param>
        /// <returns>Info messages that have been logged for the given data feed</returns>
        IEnumerable<DataFeedValidationIssueModel> GetValidationIssuesForConnection(int complianceConnectionID);

        /// <summary>
        /// Gets the Process Import Status
        /// </summary>
        /// <returns>Process Import Status Model</returns>
        ProcessImportsStatusModel GetProcessImportsStatus();

        /// <summary>
        /// Gets the Pending Process Import
        /// </summary>
        /// <returns>Pending Process Import</returns>
        bool HasPendingProcessImports();

        /// <summary>
        /// Requests a business adapter import
        /// </summary>
        void RequestBusinessAdapterImport();

        /// <summary>
        /// Generates a title for the 'Deploy Beacons' page
        /// </summary>
        /// <returns></returns>
        DownloadBeaconModel GetDownloadBeaconModel();

        /// <summary>
        /// Returns the beacon release notes URL
        /// </summary>
        /// <returns>Returns the beacon release notes URL</returns>
        string GetBeaconReleaseNotesUrl();

        /// <summary>
        /// Returns the path to beacon download
        /// </summary>
        /// <param name="packageID"></param>
        /// <returns>the path to beacon download</returns>
        string GetManualAgentDownloadPath(int? packageID);
    }
}
