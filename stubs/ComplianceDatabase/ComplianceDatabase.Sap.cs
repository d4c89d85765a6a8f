// Stand-in for the product's SQL Server compliance database (part of the database stand-in in
// stubs/ComplianceDatabase): the views, table functions and stored procedures of SAP systems, task
// execution status, containers, inventory software usage and the activity log.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using GalveTix.Compliance.Common;
using GalveTix.Compliance.Database.API;
using GalveTix.Compliance.Database.Impl.Inventory;
using GalveTix.Database.Xpo;
using Welrotec.Web.Data.DataModels;
using Welrotec.Web.Data.ViewModels;
using Welrotec.Web.Data.ViewModels.Containers;

namespace GalveTix.Compliance.Database.Impl.API
{
    public static partial class ComplianceDatabase
    {
        /// <summary>
        /// Registers with XpoSession the views and table functions for SAP systems, monitored
        /// activity types, task executions, containers, software usage and the activity log; each
        /// one loads whole entity tables through session.Query and filters and shapes them in
        /// memory with LINQ. The three activity-log views share ActivityEvents, which drops events
        /// older than a tenant setting's day count when that value parses as a positive number. The
        /// task indicator view keeps only the latest execution of each task name, and only when its
        /// login matches an operator's, ignoring case. The task execution view lists each
        /// execution, then its steps. The container function reads its expanded parent ids from id
        /// elements of the XML argument.
        /// </summary>
        private static void RegisterSap()
        {
            XpoSession.RegisterView(session => session.Query<SAPSystem>().ToList()
                .Select(s => new SAPSystemSearchModel { SAPSystemID = s.SAPSystemID, Name = s.Name, SAPSystemTypeID = s.SAPSystemTypeID }));

            XpoSession.RegisterView(session => session.Query<ActivityType>().Where(t => t.IsMonitored).ToList()
                .Select(t => new ActivityTypeMonitored { ActivityTypeId = t.ActivityTypeID, DefaultValue = t.ActivityMessageResource }));
            XpoSession.RegisterView(session => TaskIndicatorRows(session));
            XpoSession.RegisterView(session => TaskExecutionRows(session));

            XpoSession.RegisterTableFunction("dbo.Grid_ContainerListModel", (session, args) =>
                ContainerRows(session, Convert.ToInt32(args[0]) == 1, ((XpoXmlValue)args[1]).Xml));
            XpoSession.RegisterTableFunction("dbo.List_SoftwareUsageRecords", (session, args) =>
                session.Query<InventorySoftwareUsage>().ToList()
                    .Where(u => u.UsageDate >= (DateTime)args[0] && u.UsageDate <= (DateTime)args[1])
                    .Select(u => new IMSoftwareUsageModel
                    {
                        SoftwareUsageID = u.SoftwareUsageID,
                        ComputerID = u.ComputerID,
                        UserName = u.UserName,
                        FileName = u.FileName,
                        UsageDate = u.UsageDate,
                        UsageMinutes = u.UsageMinutes
                    }));

            XpoSession.RegisterView(session => ActivityEvents(session).Select(e => new ActivityLogListModel
            {
                EventID = e.ActivityLogEventID,
                ActivityTypeID = e.ActivityTypeID,
                EventTypeID = e.EventTypeID,
                SourceName = e.SourceName,
                TargetName = e.TargetName,
                EventDate = e.EventDate
            }));
            XpoSession.RegisterView(session => ActivityEvents(session).Select(e => new ActivityLogDetailedModel
            {
                EventID = e.ActivityLogEventID,
                ActivityTypeID = e.ActivityTypeID,
                EventTypeID = e.EventTypeID,
                SourceName = e.SourceName,
                Parameters = e.Parameters,
                EventDate = e.EventDate
            }));
            XpoSession.RegisterView(session => ActivityEvents(session).Select(e => new ActivityLogTargetsModel
            {
                EventID = e.ActivityLogEventID,
                TargetTypeID = e.TargetTypeID,
                TargetName = e.TargetName
            }));
        }

        /// <summary>
        /// The events of the activity log, less those older than the tenant's activity log history age (in days)
        /// where one is set.
        /// </summary>
        private static List<ActivityLogEvent> ActivityEvents(XpoSession session)
        {
            ComplianceTenantSetting setting = session.Query<ComplianceTenantSetting>().ToList()
                .FirstOrDefault(s => s.SettingNameID == XTenantConfigurationOptionEnum.enumDeviceHistoryAgeDays);
            int days;
            DateTime? oldest = setting != null && int.TryParse(setting.SettingValue, out days) && days > 0 ? DateTime.UtcNow.AddDays(-days) : (DateTime?)null;
            return session.Query<ActivityLogEvent>().ToList().Where(e => oldest == null || e.EventDate >= oldest).ToList();
        }

        /// <summary>
        /// The activity type that a task type names ("ActivityType_" and the task type); null where none does.
        /// </summary>
        private static int? ActivityTypeOfTask(XpoSession session, string taskType)
        {
            ActivityType type = session.Query<ActivityType>().ToList().FirstOrDefault(t => t.ActivityMessageResource == "ActivityType_" + taskType);
            return type == null ? (int?)null : type.ActivityTypeID;
        }

        /// <summary>
        /// The latest execution of each task, for the operator who started it.
        /// </summary>
        private static IEnumerable<TaskIndicatorStatusModel> TaskIndicatorRows(XpoSession session)
        {
            List<ComplianceOperator> operators = session.Query<ComplianceOperator>().ToList();
            return session.Query<TaskExecutionStatus>().ToList()
                .GroupBy(t => t.TaskName)
                .Select(g => g.OrderByDescending(t => t.DateStarted).ThenByDescending(t => t.TaskExecutionStatusID).First())
                .Select(t => new
                {
                    Execution = t,
                    Operator = operators.FirstOrDefault(o => String.Equals(o.OperatorLogin, t.OperatorLoginNullable, StringComparison.OrdinalIgnoreCase))
                })
                .Where(x => x.Operator != null)
                .Select(x => new TaskIndicatorStatusModel
                {
                    ComplianceOperatorID = x.Operator.ComplianceOperatorID,
                    DateStarted = x.Execution.DateStarted,
                    EventTypeStatusID = x.Execution.EventTypeStatusID
                })
                .ToList();
        }

        /// <summary>
        /// The task executions (tree level 1), each followed by its steps (tree level 2).
        /// </summary>
        private static IEnumerable<TaskExecutionStatusModel> TaskExecutionRows(XpoSession session)
        {
            ILookup<int, TaskExecutionStatusStep> steps = session.Query<TaskExecutionStatusStep>().ToList().ToLookup(s => s.TaskExecutionStatusID);
            var rows = new List<TaskExecutionStatusModel>();
            foreach (TaskExecutionStatus t in session.Query<TaskExecutionStatus>().ToList())
            {
                int? taskTypeID = ActivityTypeOfTask(session, t.TaskType);
                rows.Add(new TaskExecutionStatusModel { TaskExecutionStatusID = t.TaskExecutionStatusID, TaskTypeId = taskTypeID, TaskName = t.TaskName, TreeLevel = 1, Operator = t.OperatorLoginNullable });
                rows.AddRange(steps[t.TaskExecutionStatusID].Select(s => new TaskExecutionStatusModel
                {
                    TaskExecutionStatusID = t.TaskExecutionStatusID,
                    TaskExecutionStatusStepID = s.TaskExecutionStatusStepID,
                    TaskTypeId = taskTypeID,
                    TaskName = t.TaskName,
                    BeaconUID = s.BeaconUID,
                    TreeLevel = 2,
                    Operator = t.OperatorLoginNullable
                }));
            }
            return rows;
        }

        /// <summary>
        /// dbo.GetLogFileByTaskExecutionStep: the log file of the step; for a task, that of its latest step
        /// with one. Null where there is none.
        /// </summary>
        internal static byte[] GetLogFileByTaskExecutionStep(XpoSession session, bool isTask, int taskStepID)
        {
            List<TaskExecutionStatusStep> steps = session.Query<TaskExecutionStatusStep>().ToList();
            TaskExecutionStatusStep step = isTask
                ? steps.Where(s => s.TaskExecutionStatusID == taskStepID && s.LogFile != null).OrderByDescending(s => s.DateStarted).FirstOrDefault()
                : steps.FirstOrDefault(s => s.TaskExecutionStatusStepID == taskStepID);
            return step == null ? null : step.LogFile;
        }

        /// <summary>
        /// The containers grid: all containers, or as a tree the top-level ones and the children of the expanded ones.
        /// </summary>
        private static IEnumerable<ContainerListModel> ContainerRows(XpoSession session, bool isTree, string expandedXml)
        {
            HashSet<int> expanded = new HashSet<int>(XElement.Parse(expandedXml).Elements("id").Select(e => int.Parse(e.Value)));
            List<Container> containers = session.Query<Container>().ToList();
            return containers
                .Where(c => !isTree || c.ParentContainerID == null || expanded.Contains(c.ParentContainerID.Value))
                .Select(c => new ContainerListModel
                {
                    ContainerID = c.ContainerID,
                    Name = c.Name,
                    ParentContainerID = c.ParentContainerID,
                    HasChildren = containers.Any(x => x.ParentContainerID == c.ContainerID)
                })
                .ToList();
        }
    }
}
