// Stand-in for the product's SQL Server compliance database (part of the database stand-in in
// stubs/ComplianceDatabase): the views, table functions and stored procedures of the data inputs (data
// feeds, business imports, license reconciles and the batch process executions that run them).
using System;
using System.Collections.Generic;
using System.Linq;
using GalveTix.Compliance.Database.API;
using GalveTix.Database.Xpo;
using Welrotec.Web.Data.ViewModels;
using Welrotec.Web.Data.ViewModels.LicensingSettings;

namespace GalveTix.Compliance.Database.Impl.API
{
    public static partial class ComplianceDatabase
    {
        /// <summary>
        /// The task type of the executions of business imports in dbo.TaskExecutionStatus.
        /// </summary>
        private const string c_BusinessImportTaskType = "BusinessImport";

        /// <summary>
        /// The batch process type of the inventory imports that process what the inventory beacons uploaded.
        /// </summary>
        private const int c_InventoryImportProcessType = 5;

        private static void RegisterDataInputs()
        {
            XpoSession.RegisterView(session =>
            {
                Dictionary<int, string> beacons = session.Query<Beacon>().ToDictionary(b => b.BeaconID, b => b.BeaconName);
                return session.Query<ComplianceConnection>().ToList().Select(c => new InventoryDataFeedsModel
                {
                    Id = c.ComplianceConnectionID,
                    Name = c.ConnectionName,
                    ConnectionName = c.ConnectionName,
                    FeedType = c.ConnectionType,
                    SourceType = c.SourceType,
                    ConnectionTypeID = c.ConnectionTypeID,
                    IsPrimary = c.PrimaryConnection,
                    IsRemote = c.BeaconID != null,
                    TestConnection = c.TestConnection,
                    BeaconName = c.BeaconID != null && beacons.ContainsKey(c.BeaconID.Value) ? beacons[c.BeaconID.Value] : null,
                    LastImportEnded = c.LastImportEnded
                });
            });

            XpoSession.RegisterView(session => session.Query<TaskExecutionStatus>().Where(t => t.TaskType == c_BusinessImportTaskType).ToList()
                .GroupBy(t => t.TaskName)
                .Select(g => new BusinessImportDataFeedModel
                {
                    Name = g.Key,
                    LastCompletedTaskID = g.Where(t => t.DateCompleted != null).OrderByDescending(t => t.DateCompleted).Select(t => (int?)t.TaskExecutionStatusID).FirstOrDefault()
                }));

            XpoSession.RegisterTableFunction("dbo.Grid_BusinessImportObjectSummaryByExecutionID", (session, args) =>
            {
                int executionID = Convert.ToInt32(args[0]);
                var processed = session.Query<BusinessImportObjectStatistic>().Where(s => s.TaskExecutionStatusID == executionID).ToList();
                var rejected = session.Query<BusinessImportRejectedRecord>().Where(r => r.TaskExecutionStatusID == executionID).ToList();
                return processed.Select(s => s.ObjectName).Union(rejected.Select(r => r.ObjectName)).OrderBy(n => n).Select(name => new BusinessImportObjectResult
                {
                    ObjectName = name,
                    ProcessedCount = processed.Where(s => s.ObjectName == name).Sum(s => s.ProcessedCount),
                    RejectedCount = rejected.Count(r => r.ObjectName == name)
                }).ToList();
            });

            XpoSession.RegisterTableFunction("dbo.Grid_BusinessImportRejectedRecordsByExecutionID", (session, args) =>
            {
                int executionID = Convert.ToInt32(args[0]);
                return session.Query<BusinessImportRejectedRecord>().Where(r => r.TaskExecutionStatusID == executionID).ToList().Select(r => new BusinessImportRejectedRecordModel
                {
                    RejectedRecordID = r.BusinessImportRejectedRecordID,
                    ObjectName = r.ObjectName,
                    RecordDescription = r.RecordDescription,
                    Reason = r.Reason
                });
            });

            XpoSession.RegisterTableFunction("dbo.Grid_DataFeedValidationIssue", (session, args) =>
            {
                int connectionID = Convert.ToInt32(args[0]);
                return session.Query<ImportValidationIssue>().Where(i => i.ComplianceConnectionID == connectionID).ToList()
                    .GroupBy(i => i.Issue)
                    .Select(g => new DataFeedValidationIssueModel { Issue = g.Key, IssueCount = g.Count() });
            });

            XpoSession.RegisterProcedure("dbo.ComplianceConnectionDeleteForComplianceConnectionID", (session, args) =>
            {
                int connectionID = Convert.ToInt32(args[0]);
                foreach (ComplianceConnectionParameter parameter in session.Query<ComplianceConnectionParameter>().Where(p => p.ComplianceConnectionID == connectionID).ToList())
                {
                    session.Delete(parameter);
                }
                foreach (ImportValidationIssue issue in session.Query<ImportValidationIssue>().Where(i => i.ComplianceConnectionID == connectionID).ToList())
                {
                    session.Delete(issue);
                }
                foreach (ComplianceConnection connection in session.Query<ComplianceConnection>().Where(c => c.ComplianceConnectionID == connectionID).ToList())
                {
                    session.Delete(connection);
                }
                return null;
            });

            XpoSession.RegisterProcedure("dbo.ComplianceConnectionSetPrimaryConnection", (session, args) =>
            {
                int connectionID = Convert.ToInt32(args[0]);
                ComplianceConnection primary = session.Query<ComplianceConnection>().FirstOrDefault(c => c.ComplianceConnectionID == connectionID);
                if (primary != null)
                {
                    foreach (ComplianceConnection connection in session.Query<ComplianceConnection>().Where(c => c.SourceType == primary.SourceType).ToList())
                    {
                        connection.PrimaryConnection = connection.ComplianceConnectionID == connectionID;
                        session.Save(connection);
                    }
                }
                return null;
            });

            XpoSession.RegisterView(session => session.Query<BatchProcessExecution>().Where(e => e.EndDate == null).ToList()
                .Select(e => new BatchProcessPendingModel { BatchProcessExecutionID = e.BatchProcessExecutionID, BatchProcessTypeID = e.BatchProcessTypeID }));

            XpoSession.RegisterView(session =>
            {
                var measurements = session.Query<LicenseMeasurement>().Where(m => !m.IsPartial && m.MeasurementEndTimeNullable != null).ToList();
                return new[]
                {
                    new ReconcileHealthStatusModel
                    {
                        LastSuccessful = measurements.Where(m => m.Success).Max(m => m.MeasurementEndTimeNullable),
                        LastCompleted = measurements.Max(m => m.MeasurementEndTimeNullable)
                    }
                };
            });

            XpoSession.RegisterView(session =>
            {
                var imports = session.Query<BatchProcessExecution>().Where(e => e.BatchProcessTypeID == c_InventoryImportProcessType).ToList();
                return imports.Any()
                    ? new[]
                    {
                        new ProcessImportsStatusModel
                        {
                            LastStarted = imports.Max(e => (DateTime?)e.StartTime),
                            LastCompleted = imports.Max(e => e.EndDate),
                            HasPendingProcessImports = imports.Any(e => e.EndDate == null)
                        }
                    }
                    : new ProcessImportsStatusModel[0];
            });
        }
    }
}
