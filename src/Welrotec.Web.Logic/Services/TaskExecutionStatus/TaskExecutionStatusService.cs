/*
 * Reports task execution activity for the current operator: it counts recent task status rows into
 * an engine-state summary and returns execution history filtered by task name, beacon or activity
 * type. Both history lookups keep only the newest few whole executions, either by trimming ordered
 * rows through TruncateTasksHierarchy or by choosing the newest execution IDs first. Task types
 * are checked against the current license and tenancy mode through IsTaskTypeSupported, which uses
 * a static set of types allowed under the AppRat product.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welrotec.Web.Core;
using Welrotec.Web.Core.Caching;
using Welrotec.Web.Data.ViewModels;
using GalveTix.Compliance.Database.API;
using Welrotec.Broker.Connections;
using Welrotec.LicenseManagement;

namespace Welrotec.Web.Logic.Services.TaskExecutionStatus
{
    /// <summary>
    /// Implementation of ITaskExecutionStatusService
    /// </summary>
    public class TaskExecutionStatusService : LogicServiceBase<ITaskExecutionStatusService>, ITaskExecutionStatusService
    {
        public TaskExecutionStatusService(GalveTix.Compliance.Database.API.IComplianceDatabaseLayer databaseLayer) : base(databaseLayer)
        {
        }

        /// <summary>
        /// Fallback look-back window in days, used when the operator has no DaysToTrackTasks
        /// setting or its value does not parse as an integer.
        /// </summary>
        public const int DEFAULT_DAYS_TO_TRACK_TASKS = 30;

        /// <summary>
        /// The attribute keys cached results by operator, so each operator's summary can be reused
        /// instead of being recomputed on every call.
        /// </summary>
        [Cache(CacheScope.Operator, 300, "TasksStatusIndicator")]
        public TaskExecutionEngineStateModel GetTaskExecutionEngineState()
        {
            var operatorSetting = DatabaseLayer.OperatorTenantSetting.GetByComplianceOperatorIDSettingNameID(CurrentOperatorID, (int)SettingNames.DaysToTrackTasks);
            int numberOfDaysToTrackTasks;
            if (operatorSetting == null || !Int32.TryParse(operatorSetting.SettingValue, out numberOfDaysToTrackTasks))
            {
                numberOfDaysToTrackTasks = DEFAULT_DAYS_TO_TRACK_TASKS;
            }

            var now = DateTime.UtcNow;
            // With the default of 30 days, a call at noon UTC counts tasks started at or after
            // noon UTC thirty days earlier.
            var filterDate = now.AddDays(-numberOfDaysToTrackTasks);
            var currentOperatorID = CurrentOperatorID;
            // The date and operator conditions run in the database and only status IDs come back,
            // so the counting below runs in memory over a small integer array.
            var records = Session.Query<TaskIndicatorStatusModel>()  // Filter rows before client side evaluation
                                 .Where(x => x.DateStarted >= filterDate && x.ComplianceOperatorID == currentOperatorID)
                                 .Select(x => x.EventTypeStatusID)
                                 .ToArray();
            // Warning is counted in both CompletedCount and ErrorsCount, so one warning row raises
            // both totals.
            var result = new TaskExecutionEngineStateModel
            {
                InProgressCount = records.Where(x => x == (int)EventTypeStatus.Started || x == (int)EventTypeStatus.Queued).Sum(x => 1),
                CompletedCount = records.Where(x => x == (int)EventTypeStatus.Succeeded || x == (int)EventTypeStatus.Warning).Sum(x => 1),
                FailedCount = records.Where(x => x == (int)EventTypeStatus.Failed).Sum(x => 1),
                ErrorsCount = records.Where(x => x == (int)EventTypeStatus.Warning).Sum(x => 1),
            };

            // Each non-zero count adds its flag. For example, two Started rows and one Warning row
            // give InProgress | Completed | Error.
            result.State =  TaskExecutionEngineState.None |
                            (result.InProgressCount > 0 ? TaskExecutionEngineState.InProgress : TaskExecutionEngineState.None) |
                            (result.CompletedCount > 0 ? TaskExecutionEngineState.Completed : TaskExecutionEngineState.None) |
                            (result.FailedCount > 0 ? TaskExecutionEngineState.Failed : TaskExecutionEngineState.None) |
                            (result.ErrorsCount > 0 ? TaskExecutionEngineState.Error : TaskExecutionEngineState.None);
            // Idle is set only when no flag was added, which means no counted rows were found in
            // the window.
            if (result.State == TaskExecutionEngineState.None)
                result.State = TaskExecutionEngineState.Idle;
            return result;
        }

        /// <summary>
        /// A task name of "nothing" returns an empty set. A null name returns the full unexecuted
        /// query. Any other name returns the materialized rows of at most five executions.
        /// </summary>
        public IQueryable<TaskExecutionStatusModel> GetTasksExecutionHistory(string taskName = null, IEnumerable<Guid> beaconUIDs = null)
        {
            if (taskName == "nothing")
            {
                return new TaskExecutionStatusModel[0].AsQueryable();
            }

            // NB: Defer executing the query until we need
            var includedTaskTypes = Session.Query<ActivityTypeMonitored>().Select(t => t.ActivityTypeId).ToArray()
                                        .Where(x => IsTaskTypeSupported(x)).Cast<int?>();

            // includedTaskTypes loads the monitored type IDs once and then filters them lazily in
            // memory through IsTaskTypeSupported. The Cast to int? lets Contains be compared with
            // the nullable TaskTypeId.
            if (taskName == null)
            {
                return Session.Query<TaskExecutionStatusModel>().Where(t => includedTaskTypes.Contains(t.TaskTypeId));
            }

            TaskExecutionStatusModel[] records;

            if (beaconUIDs == null)
            {    
                var query = Session.Query<TaskExecutionStatusModel>().Where(t => includedTaskTypes.Contains(t.TaskTypeId));
                query = query.Where(t => t.TaskName == taskName);
                // Rows are ordered newest execution first, then by step within each execution, and
                // capped at 100. This keeps each execution's rows together, which
                // TruncateTasksHierarchy needs.
                records = query.OrderByDescending(t => t.TaskExecutionStatusID).ThenBy(t => t.TaskExecutionStatusStepID).Take(100).ToArray();
                // Truncate the returned resultset to include 5 end-to-end task executions for now which may span more than 100 rows.
                TruncateTasksHierarchy(ref records, 5);
            }
            else
            {
                var query = Session.Query<TaskExecutionStatusModel>().Where(t => includedTaskTypes.Contains(t.TaskTypeId));
                query = query.Where(t => t.TaskName == taskName);
                // The beacon IDs are cast to Guid? so that they can be compared with the nullable
                // BeaconUID column.
                query = query.Where(t => beaconUIDs.Cast<Guid?>().Contains(t.BeaconUID));
                // This selects the five newest distinct execution IDs that match the name and
                // beacons. It stays a query, so the next line embeds it as a subquery.
                IQueryable<int> keys = query.Select(t => t.TaskExecutionStatusID).Distinct().OrderByDescending(x => x).Take(5);
                // Every row of the chosen executions is returned, including rows for other
                // beacons. This path has no 100-row cap and no ordering.
                records = Session.Query<TaskExecutionStatusModel>().Where(t => keys.Contains(t.TaskExecutionStatusID)).ToArray();
            }

            return records.AsQueryable();
        }

        public IQueryable<TaskExecutionStatusModel> GetTasksExecutionHistory(int activityTypeId, System.Linq.Expressions.Expression<Func<TaskExecutionStatusModel, bool>> taskFilter = null)
        {
            // An activity type of zero gives an empty result without querying.
            if (activityTypeId == 0)
            {
                return new TaskExecutionStatusModel[0].AsQueryable();
            }

            // The caller's execute right on CMAdvTasks decides whether other users' task runs are
            // visible.
            var allAccess = AccessRightHelper.HasAccess("CMAdvTasks", "execute");

            // NB: Defer executing the query until we need

            var query = Session.Query<TaskExecutionStatusModel>()
                            .Where(t => t.TaskTypeId == activityTypeId);

            if (taskFilter != null)
            {
                // The optional caller filter is added to the database query before ordering and
                // the row cap.
                query = query.Where(taskFilter);
            }

            // if this isn't an admin then we filter to show only what they execute
            if (!allAccess)
            {
                // Without that right, only rows whose Operator equals the current user name are
                // kept.
                query = query.Where(t => t.Operator == GalveTix.Compliance.ComplianceIdentity.UserName);
            }

            TaskExecutionStatusModel[] records = query.OrderByDescending(t => t.TaskExecutionStatusID).ThenBy(t => t.TaskExecutionStatusStepID).Take(100).ToArray();
            // Truncate the returned resultset to include 5 end-to-end task executions for now which may span more than 100 rows.
            TruncateTasksHierarchy(ref records, 5);

            return records.AsQueryable();

        }
        
        /// <summary>
        /// Get the log file for a specific task execuion
        /// </summary>
        /// <param name="isTask">Is the results associated with the task of the task step</param>
        /// <param name="taskStepID">The task this log file is for.</param>
        /// <returns>The byte array representing the XML of the log file. Null if no log file is available.</returns>
        public byte[] GetTaskLogFile(bool isTask, int taskStepID)
        {
            // Returns whatever the stored procedure wrapper yields for the task-level or
            // step-level log.
            return DatabaseLayer.Procedures.GetLogFileByTaskExecutionStep(isTask, taskStepID);
        }
        /// <summary>
        /// Returns true is there there are any task related settings (i.e. if queue length can be tracked)
        /// </summary>
        public bool HasTaskSettings()
        {
            var operatorID = CurrentOperatorID;
            // Checks only whether any setting row exists for the operator. Setting values are not
            // inspected.
            return Session.Query<OperatorTaskTypeSetting>().Where(x => x.ComplianceOperatorID == operatorID).Any();
        }

        /// <summary>
        /// Activity types that remain supported when the AppRat product is available and the full
        /// product is licensed but not available.
        /// </summary>
        private static HashSet<int> m_SupportedForAppRat = new HashSet<int>(new int[] 
                                                                                { (int)GalveTix.Compliance.Logic.Core.API.Constants.GalveTixActivityType.POST_CODE_HOOK
                                                                                , (int)GalveTix.Compliance.Logic.Core.API.Constants.GalveTixActivityType.NORMALISATION
                                                                                , (int)GalveTix.Compliance.Logic.Core.API.Constants.GalveTixActivityType.GET_AQUISITION_UPDATES
                                                                                , (int)GalveTix.Compliance.Logic.Core.API.Constants.GalveTixActivityType.PROC_DRMAP_MATCHING
                                                                                , (int)GalveTix.Compliance.Logic.Core.API.Constants.GalveTixActivityType.PROC_EFFECTIVE_LICENSES
                                                                                , (int)GalveTix.Compliance.Logic.Core.API.Constants.GalveTixActivityType.PROC_PACAGGREGATED_TABLES
                                                                                , (int)GalveTix.Compliance.Logic.Core.API.Constants.GalveTixActivityType.APP_REC_ALL_REASSIGN_SUITES
                                                                                , (int)GalveTix.Compliance.Logic.Core.API.Constants.GalveTixActivityType.NORMALISATION_STATISTICS
                                                                                });

        public static bool IsTaskTypeSupported(int activityType)
        {
            // POST_CODE_HOOK is always rejected on multi-tenant systems, whatever the license.
            if ((int)GalveTix.Compliance.Logic.Core.API.Constants.GalveTixActivityType.POST_CODE_HOOK == activityType && ActionsFactory.TenantActions.IsMultiTenantSystem())
            {
                return false;
            }
            else
            {
                // check license term: ignore APP_REC_ALL_REASSIGN_SUITES for APPrec only users. Now we are not ignoring this and running it for APPRec only users.
                var fullFNMS = License.CurrentLicense.FNMSProductFull;
                var appRat = License.CurrentLicense.FNMSProductAppRat;
                // The && binds first. A type is supported unless the full product is present in
                // the license but unavailable, and in that case only when AppRat is available and
                // the type is in the set above.
                return (!(fullFNMS.PresentInLicense && !fullFNMS.Available) ||
                // Ignore certain task types
                appRat.Available && m_SupportedForAppRat.Contains(activityType));
            }
        }


        /// <summary>
        /// Cuts the array just before the (count+1)-th row with TreeLevel 1. For example, with
        /// count 5 and level-1 rows at indexes 0, 4, 9, 12, 20 and 31, the array is resized to 31
        /// rows. With five or fewer level-1 rows, it is left unchanged.
        /// </summary>
        private static void TruncateTasksHierarchy(ref TaskExecutionStatusModel[] records, int count)
        {
            int c = count;
            int count2; //caller validate the positive value of count

            for (int i = 0, n = records.Length; i < n; i++)
            {
                if (records[i].TreeLevel == 1)
                {
                    // The counter goes negative only on the level-1 row that starts the first
                    // execution beyond the requested count.
                    if (--c < 0)
                    {
                        // A stop at index 0 happens only when count is 0. The array is then left
                        // whole, because resizing to zero is skipped.
                        if (i > 0)
                        {
                            //We need to truncate caller value
                            count2 = i;
                            Array.Resize(ref records, count2);
                        }
                        break;
                    }
                }
            }
        }

    }
}
