/*
 * Tests several read services against rows written straight into the XPO session: SAP system
 * search and the SAP drop-downs, task execution history, step log files and the engine state,
 * containers as a list and as a tree, software usage by date range, and the activity log with its
 * history-age setting. SaveExecution writes a task execution plus one step with a UTF-8 log,
 * started a given number of hours from now, so each test sets the order of its executions through
 * the offsets. Each test opens its own request, and the names carry a test-specific prefix so that
 * lookups pick out that test's rows.
 */
using System;
using System.Linq;
using System.Text;
using GalveTix.Compliance.Database.API;
using GalveTix.Compliance.Database.Impl.Inventory;
using Welrotec.Common.Logging.ActivityLogging;
using Welrotec.Web.Core.Models;
using Welrotec.Web.Data.ViewModels;
using Welrotec.Web.Data.ViewModels.Containers;
using Welrotec.Web.Logic.Example;
using Welrotec.Web.Logic.Services;
using Welrotec.Web.Logic.Services.SAP;
using Welrotec.Web.Logic.Services.TaskExecutionStatus;
using Xunit;

namespace Welrotec.Web.Logic.Tests
{
    public class SapAndTaskStatusTests
    {
        [Fact]
        public void SapSystemsAreSearchedAndTheModuleDropDownsListed()
        {
            using (WebHost.BeginRequest("admin"))
            {
                var session = WebHost.Resolve<IComplianceDatabaseLayer>().GetXpoSession();
                // The search must return the two systems of type 1 but not the one of type 2, as
                // asserted below.
                var system = new SAPSystem { Name = "SAP Tests PRD", SAPSystemTypeID = 1 };
                session.Save(system);
                session.Save(new SAPSystem { Name = "SAP Tests DEV", SAPSystemTypeID = 1 });
                session.Save(new SAPSystem { Name = "SAP Tests Application", SAPSystemTypeID = 2 });
                ISAPService sap = WebHost.Resolve<ILogic>().SAP;

                Assert.Equal(new[] { "SAP Tests DEV", "SAP Tests PRD" }, sap.SearchForSAPSystems("SAP Tests").Select(s => s.Name).OrderBy(n => n));
                Assert.Equal(new[] { 1, 2, 3, 4 }, sap.GetAllSAPObjectTypes().Select(t => t.ID).OrderBy(i => i));
                Assert.Equal(new object[] { 1, 2, 3 }, WebHost.Resolve<SAPModuleObjectTypeRangeLookupStrategy>().Lookup().Select(p => p.Key).OrderBy(k => k));
                Assert.Equal(2, WebHost.Resolve<SAPModuleUsageOptionRangeLookupStrategy>().Lookup().Count);
            }
        }

        [Fact]
        public void TheEngineStateTheHistoryAndAStepsLogFileAreShown()
        {
            // The request is granted CMAdvTasks_execute for reading task history and log files.
            using (WebHost.BeginRequest("admin", "CMAdvTasks_execute"))
            {
                var session = WebHost.Resolve<IComplianceDatabaseLayer>().GetXpoSession();
                // The first execution started two hours ago and succeeded; the second started one
                // hour ago and is still marked Started.
                int first = SaveExecution(session, "History tests import", "admin", EventTypeStatus.Succeeded, -2, "first log");
                int second = SaveExecution(session, "History tests import", "admin", EventTypeStatus.Started, -1, "second log");
                ITaskExecutionStatusService tasks = WebHost.Resolve<ILogic>().TaskExecutionStatus;

                TaskExecutionStatusModel[] history = tasks.GetTasksExecutionHistory("History tests import").ToArray();
                // History lists the newest execution first, and each execution appears twice: at
                // tree level 1 for the execution, then at level 2 for its single step.
                Assert.Equal(new[] { second, second, first, first }, history.Select(h => h.TaskExecutionStatusID));
                Assert.Equal(new[] { 1, 2, 1, 2 }, history.Select(h => h.TreeLevel));
                Assert.Contains(tasks.GetTasksExecutionHistory(1).ToArray(), h => h.TaskExecutionStatusID == first);
                // History[3] is the first execution's step row. Passed false, GetTaskLogFile takes
                // a step ID; passed true, as on the next line, it takes an execution ID.
                Assert.Equal("first log", Encoding.UTF8.GetString(tasks.GetTaskLogFile(false, history[3].TaskExecutionStatusStepID)));
                Assert.Equal("second log", Encoding.UTF8.GetString(tasks.GetTaskLogFile(true, second)));
                // The second execution, still Started, counts as in progress.
                Assert.True(tasks.GetTaskExecutionEngineState().InProgressCount > 0);
                Assert.Equal(new object[] { 1, 3, 5 }, WebHost.Resolve<ActivityTypeMonitoredRangeLookupStrategy>().Lookup().Select(p => p.Key));
                Assert.DoesNotContain(WebHost.Resolve<EventTypeStatusCustomRangeLookupStrategy>().Lookup(), p => (int)p.Key == (int)EventTypeStatus.CancelRequested);
            }
        }

        [Fact]
        public void TheEngineStateFollowsTheLatestExecution()
        {
            using (WebHost.BeginRequest("statewatcher"))
            {
                var session = WebHost.Resolve<IComplianceDatabaseLayer>().GetXpoSession();
                session.Save(new ComplianceOperator { OperatorLogin = "statewatcher", OperatorName = "State watcher", IsEnabled = true });
                // The same task failed and then succeeded. The engine follows the latest run, so
                // the failure is not counted, and the queued task adds InProgress to the state
                // flags.
                SaveExecution(session, "State tests task", "statewatcher", EventTypeStatus.Failed, -2, "failed");
                SaveExecution(session, "State tests task", "statewatcher", EventTypeStatus.Succeeded, -1, "succeeded");
                SaveExecution(session, "State tests queued task", "statewatcher", EventTypeStatus.Queued, -1, "queued");

                TaskExecutionEngineStateModel state = WebHost.Resolve<ILogic>().TaskExecutionStatus.GetTaskExecutionEngineState();

                Assert.Equal(TaskExecutionEngineState.Completed | TaskExecutionEngineState.InProgress, state.State);
                Assert.Equal(0, state.FailedCount);
            }
        }

        [Fact]
        public void ContainersAndSoftwareUsageAreListed()
        {
            using (WebHost.BeginRequest("admin"))
            {
                var session = WebHost.Resolve<IComplianceDatabaseLayer>().GetXpoSession();
                var host = new Container { Name = "Containers tests host" };
                session.Save(host);
                session.Save(new Container { Name = "Containers tests web", ParentContainerID = host.ContainerID });
                session.Save(new InventorySoftwareUsage { ComputerID = 1, UserName = "usage.tester", FileName = "winword.exe", UsageDate = DateTime.Now.AddDays(-1), UsageMinutes = 30 });
                session.Save(new InventorySoftwareUsage { ComputerID = 1, UserName = "usage.tester", FileName = "excel.exe", UsageDate = DateTime.Now.AddDays(-20), UsageMinutes = 10 });
                ILogic logic = WebHost.Resolve<ILogic>();

                // The result is cast to GridQueryable to switch it to tree mode with the host
                // expanded, so the host's child row is returned.
                var tree = (GridQueryable<ContainerListModel>)logic.Containers.GetAllContainers();
                tree.IsTree = true;
                tree.ExpandedIds = new[] { host.ContainerID.ToString() };
                Assert.False(logic.Containers.IsFeatureEnabled());
                Assert.Contains(tree.ToList(), c => c.Name == "Containers tests web" && c.ParentContainerID == host.ContainerID);
                // In the flat list, the host is marked as having children.
                Assert.Contains(logic.Containers.GetAllContainers().ToList(), c => c.Name == "Containers tests host" && c.HasChildren);
                // Over a seven-day window, winword.exe (used one day ago) is included and
                // excel.exe (used twenty days ago) is not.
                Assert.Equal(new[] { "winword.exe" }, logic.IMSoftwareUsage.GetSoftwareUsageRecords(DateTime.Now.AddDays(-7), DateTime.Now)
                    .Where(u => u.UserName == "usage.tester").Select(u => u.FileName));
            }
        }

        [Fact]
        public void ActivitiesAreListedAndDetailedWithTheHistoryAgeSetting()
        {
            using (WebHost.BeginRequest("admin"))
            {
                IActivityLogger logger = ActivityLogging.ActivityLoggerFactory.Create(1, WebHost.Resolve<IComplianceDatabaseLayer>());
                logger.AssignSource(1, "Activity tests source");
                logger.AssignTarget(2, "Activity tests target");
                // A parameter of type 3 with value "a.csv" appears in the detail as "3=a.csv".
                logger.LogEvent(10, new EventReportParameter { EventParameterTypeID = 3, Value = "a.csv" });
                logger.LogEvent(11);
                // The logger is closed before the events are read back through the service.
                logger.Close();
                IActivityLogService activityLog = WebHost.Resolve<ILogic>().ActivityLog;

                // Ordering by event type makes activities[0] event 10, the one that carries the
                // parameter.
                ActivityLogListModel[] activities = activityLog.GetAllActivities().Where(a => a.SourceName == "Activity tests source").OrderBy(a => a.EventTypeID).ToArray();
                ActivityLogDetailedModel detail = activityLog.GetDetailedView(activities[0].EventID);
                // The age setting is changed after the activities are read, and it is read back at
                // the end.
                activityLog.SetActivityLogHistoryAgeDays(90);

                Assert.Equal(new[] { 10, 11 }, activities.Select(a => a.EventTypeID));
                Assert.Equal("3=a.csv", detail.Parameters);
                Assert.Equal(new[] { "Activity tests target" }, detail.Targets.Select(t => t.TargetName));
                Assert.Equal(90, activityLog.GetActivityLogHistoryAgeDays());
            }
        }

        [Fact]
        public void ActivitiesOlderThanTheHistoryAgeAreLeftOut()
        {
            using (WebHost.BeginRequest("admin"))
            {
                var session = WebHost.Resolve<IComplianceDatabaseLayer>().GetXpoSession();
                // One event is five days old and the other 400. With the age set to 90 days, a new
                // request must list only the recent one.
                session.Save(new ActivityLogEvent { SourceName = "Age tests", TargetName = "recent", EventDate = DateTime.UtcNow.AddDays(-5) });
                session.Save(new ActivityLogEvent { SourceName = "Age tests", TargetName = "old", EventDate = DateTime.UtcNow.AddDays(-400) });
                WebHost.Resolve<ILogic>().ActivityLog.SetActivityLogHistoryAgeDays(90);
            }
            using (WebHost.BeginRequest("admin"))
            {
                Assert.Equal(new[] { "recent" }, WebHost.Resolve<ILogic>().ActivityLog.GetAllActivities().Where(a => a.SourceName == "Age tests").Select(a => a.TargetName));
            }
        }

        private static int SaveExecution(GalveTix.Database.Xpo.XpoSession session, string taskName, string login, EventTypeStatus status, int hours, string log)
        {
            // DateStarted is offset from now by the given hours; negative values place the run in
            // the past.
            var execution = new TaskExecutionStatus { TaskName = taskName, TaskType = "Normalisation", OperatorLoginNullable = login, EventTypeStatusID = (int)status, DateStarted = DateTime.UtcNow.AddHours(hours) };
            session.Save(execution);
            // The step can only point at the execution after the execution's save has assigned its
            // ID. The step copies the execution's status and start time.
            session.Save(new TaskExecutionStatusStep { TaskExecutionStatusID = execution.TaskExecutionStatusID, TaskStepID = 1, EventTypeStatusID = (int)status, DateStarted = execution.DateStarted, LogFile = Encoding.UTF8.GetBytes(log) });
            return execution.TaskExecutionStatusID;
        }
    }
}
