using Welrotec.Common.Logging;
using Welrotec.BatchProcessing.Data;
using Welrotec.MessageQueue;
using Welrotec.MessageQueue.Common;
using Welrotec.MessageQueue.Common.System;
using Welrotec.Web.Core;
using Welrotec.Web.Data.ViewModels.LicensingSettings;
using GalveTix.Compliance.Database.API;
using GalveTix.Database;
using System;
using System.Collections.Generic;
using System.Linq;
using GalveTix.Compliance;

namespace Welrotec.Web.Logic.Services.BatchProcesses
{
    /// 
    /// A service that manages sending messages to the message queues used by the batch process engine
    /// 
    public class BatchProcessService : LogicServiceBase<IBatchProcessService>, IBatchProcessService
    {
        private static ILogger log = LogManager.GetLogger<BatchProcessService>();

        private static readonly IDictionary<int, String> s_BatchProcessTypeNames =
            DatabaseObjectStaticValue
                .GetPredefinedKeyNameMap<BatchProcessType, Int32>(true);

        Lazy<IQueuePublisher<BatchProcessMessage>> m_IncomingQueuePublisher;
        Lazy<IQueuePublisher<ControlMessage>> m_ControlQueuePublisher;

        /// 
        /// Creates a batch process service instance with the given layer
        /// 
        public BatchProcessService(IComplianceDatabaseLayer layer) : base(layer)
        {
            // Each publisher is created on first use rather than here, so building the service
            // opens no queue connection. Lazy's default mode builds it once per instance, and a
            // factory exception is cached and rethrown on every later access.
            m_IncomingQueuePublisher = new Lazy<IQueuePublisher<BatchProcessMessage>>(() =>
                QueueFactory.Instance.CreatePublisher<BatchProcessMessage>("fnmsBatchProcessIncoming"));

            m_ControlQueuePublisher = new Lazy<IQueuePublisher<ControlMessage>>(() =>
                QueueFactory.Instance.CreatePublisher<ControlMessage>("fnmsExpress"));
        }

        /// 
        /// Creates a batch process message and queues it on the incoming queue
        /// 
        public Guid Create(BatchProcessExecutionType processType, Guid? processGuid = null, Object additionalData = null)
        {
            var message = new BatchProcessMessage()
            {
                TaskID = processGuid ?? Guid.NewGuid(),
                TaskTypeID = (int)processType,
                TenantUID = CurrentTenantUID,
                OperatorLogin = ComplianceIdentity.UserName,
                SubmitTime = DateTime.Now
            };

            // Inject additional fields
            if (additionalData != null)
            {
                // Every value is sent as a string. A repeated key overwrites the earlier value.
                foreach (var pair in additionalData.GetObjectValues())
                {
                    message[pair.Key] = Conversion.ConvertTo<String>(pair.Value);
                }
            }

            m_IncomingQueuePublisher.Value.WriteMessage(message);

            // The guard skips the name lookup and formatting when debug is off. The lookup runs
            // after the message is written, and a type ID missing from the map throws here.
            if (log.IsDebugEnabled)
            {
                log.Debug(
                    "Message queued of type {0} for user {1} with message ID {2}",
                    s_BatchProcessTypeNames[message.TaskTypeID],
                    message.OperatorLogin,
                    message.TaskID
                );
            }

            return message.TaskID;
        }

        /// 
        /// Sends a message to the control queue to update the given schedule.
        /// 
        public Guid SendScheduleUpdateMessage(Guid guid)
        {
            var message = ControlMessage.CreateScheduleUpdateMessage(ComplianceIdentity.UserName, guid);

            m_ControlQueuePublisher.Value.WriteMessage(message);

            if (log.IsDebugEnabled)
            {
                log.Debug(
                    "Queued control message of type {0} for user {1}: {2}",
                    ControlMessageType.UpdateSchedule,
                    message.OperatorLogin,
                    message.ToJSON()
                );
            }

            return message.MessageID;
        }

        /// 
        /// Gets the most recent pending process execution for one or more process types
        /// 
        public BatchProcessPendingModel GetMostRecentPendingProcessExecution(params int[] batchProcessTypeIDs)
        {
            // "Most recent" means the highest execution ID, not the latest time. With no type IDs
            // given, nothing matches and null is returned.
            return Session.Query<BatchProcessPendingModel>()
                .Where(p => batchProcessTypeIDs.Contains(p.BatchProcessTypeID))
                .OrderByDescending(p => p.BatchProcessExecutionID)
                .FirstOrDefault();
        }

        /// 
        /// Gets the most recent completed batch process execution for a process type
        /// 
        public BatchProcessExecution GetMostRecentCompletedBatchProcessExecution(Int32 batchProcessTypeID)
        {
            return DatabaseLayer.Procedures.GetMostRecentCompletedBatchProcessExecutionByType(batchProcessTypeID);
        }

        /// 
        /// Checks if the given process type currently has a pending process execution
        /// 
        public bool HasPendingProcessExecution(params int[] batchProcessTypeIDs)
        {
            // With no type IDs given, this returns false.
            return Session.Query<BatchProcessPendingModel>()
                .Where(p => batchProcessTypeIDs.Contains(p.BatchProcessTypeID))
                .FirstOrDefault() != null;
        }
    }
}
