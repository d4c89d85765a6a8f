/*
 * Numbers the data-import events that the activity log records; most imports have start, success
 * and failure events.
 */
namespace Welrotec.Common.Logging.ActivityLogging
{
    /// <summary>
    /// The events of the data imports that the activity log records.
    /// </summary>
    public enum EventType
    {
        /// <summary>
        /// Numbers are explicit, so each member keeps its value if members are reordered or
        /// inserted.
        /// </summary>
        UploadPurchaseOrderFile = 1,
        UploadSuccess = 2,
        UploadFailed = 3,
        /// <summary>
        /// This upload's follow-up events are only successes: the CSV saved, then its batch task
        /// queued.
        /// </summary>
        UploadPAPurchaseOrderFile = 4,
        PACSVSavedSuccess = 5,
        PACSVBatchTaskEnqueueSuccess = 6,
        UploadMicrosoftLicenseStatementFile = 7,
        UploadMicrosoftLicenseStatementFileSuccess = 8,
        UploadMicrosoftLicenseStatementFileFailed = 9,
        ImportBaselinePurchasesFile = 10,
        ImportBaselineFileSuccess = 11,
        ImportBaselineFileFailed = 12,
        QueueBaselinePurchasesProcessingTask = 13,
        QueueBaselinePurchasesProcessingTaskFailed = 14,
        UploadEnterpriseGroups = 15,
        UploadEnterpriseGroupsSuccess = 16,
        UploadEnterpriseGroupsFailed = 17,
        UploadUserAssignmentFile = 18,
        UploadUserAssignmentFileSuccess = 19,
        UploadUserAssignmentFileFailed = 20,
        DataLoaderCompleted = 21
    }
}
