using System;
using Welrotec.Web.Core.Models;
using Welrotec.Web.Data.ViewModels.LicensingSettings;

namespace Welrotec.Web.Logic.Services.BatchProcesses
{
    using GalveTix.Compliance.Database.API;

    /// <summary>
    /// Service for queuing and inspecting batch process executions. It derives from IDisposable, so
    /// whoever creates an instance must dispose it. The query methods take params int[] type ids,
    /// so a caller may pass one type, several at once, or none. Create takes an optional existing
    /// GUID and returns the GUID under which the execution was recorded.
    /// </summary>
    public interface IBatchProcessService : ILogicService, IDisposable
    {
        /// <summary>
        /// Adds a message to the batch process message queue requesting a new batch process
        /// </summary>
        /// <param name="guid">The GUID of the request.</param>
        /// <returns>The task ID</returns>
        Guid SendScheduleUpdateMessage(Guid guid);

        /// <summary>
        /// Adds a BatchProcessExecution of a given type to the database
        /// </summary>
        /// <param name="processType">Type of the process.</param>
        /// <param name="processGuid">A previously existing GUID</param>
        /// <param name="additionalData">XML data about the process to execute</param>
        /// <returns>The process GUID</returns>
        Guid Create(BatchProcessExecutionType processType, Guid? processGuid = null, object additionalData = null);

        /// <summary>
        /// Gets the most recent pending process execution
        /// </summary>
        /// <param name="batchProcessTypeIDs">the batch process type ids</param>
        /// <returns></returns>
        BatchProcessPendingModel GetMostRecentPendingProcessExecution(params int[] batchProcessTypeIDs);

        /// <summary>
        /// Gets the most recent completed process execution
        /// </summary>
        /// <param name="batchProcessTypeID">the batch process type id</param>
        /// <returns>BatchProcessExecution</returns>
        BatchProcessExecution GetMostRecentCompletedBatchProcessExecution(int batchProcessTypeID);

        /// <summary>
        /// Gets a bool indicating whether there are any outstanding process executions (pending or in progress)
        /// </summary>
        /// <param name="batchProcessTypeIDs">the batch process type id</param>
        /// <returns>bool</returns>
        bool HasPendingProcessExecution(params int[] batchProcessTypeIDs);
    }
}
