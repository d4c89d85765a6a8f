/*
 * Integration tests that drive the data-inputs logic and the batch-process service inside a
 * request scope opened for an admin user. Each test seeds rows through the compliance database
 * layer's session, then checks what the services read back or put on message queues. Fixtures
 * carry distinctive names or type IDs, and results are filtered to them because the database is
 * shared between tests. Queued messages are read back through the queue factory's singleton. Tests
 * that leave an execution open give it an end date before the scope closes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using GalveTix.Compliance.Database.API;
using Welrotec.BatchProcessing.Data;
using Welrotec.MessageQueue;
using Welrotec.MessageQueue.Common.System;
using Welrotec.Web.Core.Models;
using Welrotec.Web.Logic.Example;
using Welrotec.Web.Logic.Services;
using Welrotec.Web.Logic.Services.BatchProcesses;
using Welrotec.Web.Logic.Services.DataInputs;
using Xunit;

namespace Welrotec.Web.Logic.Tests
{
    public class DataInputTests
    {
        [Fact]
        public void DataFeedsAreListedReadDeletedAndTheirStatusChanged()
        {
            // The request scope is disposed at the end of the block. Every resolve and save below
            // happens while the admin request is active.
            using (WebHost.BeginRequest("admin"))
            {
                var session = WebHost.Resolve<IComplianceDatabaseLayer>().GetXpoSession();
                var beacon = new GalveTix.Compliance.Database.API.Beacon { BeaconUID = Guid.NewGuid(), BeaconName = "Feed Tests Beacon" };
                // The beacon is saved before the two remote connections read its BeaconID, so they
                // point at this row.
                session.Save(beacon);
                var local = new ComplianceConnection { ConnectionName = "Feed Tests IM", ConnectionType = "GalveTix", SourceType = "GalveTix", ConnectionString = "Server=feeds;Database=IM", Enabled = true };
                var first = new ComplianceConnection { ConnectionName = "Feed Tests SCCM 1", ConnectionType = "SCCM", SourceType = "Feed Tests SCCM", ConnectionString = "Server=sccm1", Enabled = true, PrimaryConnection = true, BeaconID = beacon.BeaconID };
                var second = new ComplianceConnection { ConnectionName = "Feed Tests SCCM 2", ConnectionType = "SCCM", SourceType = "Feed Tests SCCM", ConnectionString = "Server=sccm2", Enabled = true, BeaconID = beacon.BeaconID };
                // Connections are saved before the validation issues, which take
                // second.ComplianceConnectionID from the saved object.
                new[] { local, first, second }.ToList().ForEach(session.Save);
                session.Save(new ImportValidationIssue { ComplianceConnectionID = second.ComplianceConnectionID, Issue = "Computer without a name" });
                // Two identical issues on the same connection are saved so the grouping check
                // below can expect a count of 2.
                session.Save(new ImportValidationIssue { ComplianceConnectionID = second.ComplianceConnectionID, Issue = "Computer without a name" });
                var dataInputs = WebHost.Resolve<ILogic>().DataInputs;

                // The filter keeps only this test's feeds. The null check skips feeds without a
                // name, on which StartsWith would throw.
                var feeds = dataInputs.GetAllFeeds().Where(f => f.Name != null && f.Name.StartsWith("Feed Tests")).ToList();
                // The expected order puts the primary connection first, followed by the other two
                // in name order.
                Assert.Equal(new[] { "Feed Tests SCCM 1", "Feed Tests IM", "Feed Tests SCCM 2" }, feeds.Select(f => f.Name));
                // The primary remote feed is expected to be deletable, while the local connection
                // is not.
                Assert.Equal(new[] { true, false }, new[] { feeds[0].CanDelete, feeds[1].CanDelete });
                Assert.Equal("Feed Tests Beacon", dataInputs.GetConnectionNameModel(second.ComplianceConnectionID).BeaconName);
                // The lookup takes a connection type and connection string and returns the
                // matching connection's ID.
                Assert.Equal(second.ComplianceConnectionID, dataInputs.GetFeedByConnectionString("SCCM", "Server=sccm2"));
                // Identical issue texts are expected to collapse into a single entry whose
                // IssueCount is 2.
                Assert.Equal(2, dataInputs.GetValidationIssuesForConnection(second.ComplianceConnectionID).Single().IssueCount);

                // Making the second connection primary is expected to clear the flag on the first,
                // as checked two lines below.
                dataInputs.SetPrimaryConnection(second.ComplianceConnectionID);
                dataInputs.UpdateFeedStatus(first.ComplianceConnectionID, false);
                Assert.Equal(new[] { false, true }, new[] { dataInputs.GetFeed(first.ComplianceConnectionID).IsPrimary, dataInputs.GetFeed(second.ComplianceConnectionID).IsPrimary });
                // The disabled state is read straight from the database layer rather than from the
                // feed model.
                Assert.False(WebHost.Resolve<IComplianceDatabaseLayer>().ComplianceConnection.GetByID(first.ComplianceConnectionID).Enabled);

                // After deletion only the deleted feed is gone. The second connection, which
                // shares the beacon, is still returned.
                dataInputs.DeleteFeed(first.ComplianceConnectionID);
                Assert.Null(dataInputs.GetFeed(first.ComplianceConnectionID));
                Assert.NotNull(dataInputs.GetFeed(second.ComplianceConnectionID));
            }
        }

        [Fact]
        public void BusinessImportsAreSummarisedWithTheirRejectedRecords()
        {
            // This scope is opened with an extra argument besides the login.
            using (WebHost.BeginRequest("admin", "CMAdvTasks_execute"))
            {
                var session = WebHost.Resolve<IComplianceDatabaseLayer>().GetXpoSession();
                var beacon = new GalveTix.Compliance.Database.API.Beacon { BeaconUID = Guid.NewGuid(), BeaconName = "Business Import Tests Beacon" };
                session.Save(beacon);
                var earlier = new TaskExecutionStatus { TaskName = "Business Import Tests HR", TaskType = "BusinessImport", DateStarted = new DateTime(2026, 5, 1), DateCompleted = new DateTime(2026, 5, 1, 1, 0, 0), BeaconID = beacon.BeaconID };
                // Both executions share a task name and beacon. Only the later one should be
                // picked as the last completed run.
                var latest = new TaskExecutionStatus { TaskName = "Business Import Tests HR", TaskType = "BusinessImport", DateStarted = new DateTime(2026, 5, 2), DateCompleted = new DateTime(2026, 5, 2, 1, 0, 0), BeaconID = beacon.BeaconID };
                session.Save(earlier);
                session.Save(latest);
                session.Save(new BusinessImportObjectStatistic { TaskExecutionStatusID = latest.TaskExecutionStatusID, ObjectName = "User", ProcessedCount = 40 });
                session.Save(new BusinessImportObjectStatistic { TaskExecutionStatusID = latest.TaskExecutionStatusID, ObjectName = "Asset", ProcessedCount = 7 });
                session.Save(new BusinessImportRejectedRecord { TaskExecutionStatusID = latest.TaskExecutionStatusID, ObjectName = "User", RecordDescription = "jdoe", Reason = "No such site" });
                // This rejected record belongs to the earlier run, so it must not show up in the
                // latest run's counts or lists.
                session.Save(new BusinessImportRejectedRecord { TaskExecutionStatusID = earlier.TaskExecutionStatusID, ObjectName = "User", RecordDescription = "asmith", Reason = "No such site" });
                var dataInputs = WebHost.Resolve<ILogic>().DataInputs;

                var feed = dataInputs.GetBusinessImportFeed().Single(f => f.Name == "Business Import Tests HR");
                Assert.Equal(latest.TaskExecutionStatusID, feed.LastCompletedTaskID);
                // Each summary entry has the form name processed/rejected. Asset has 7 processed
                // and no rejections. User has 40 processed and 1 rejection, taken only from the
                // latest run. The expected order is by object name.
                Assert.Equal(new[] { "Asset 7/0", "User 40/1" }, feed.LastCompletedResultSummary.Select(r => r.ObjectName + " " + r.ProcessedCount + "/" + r.RejectedCount));
                var details = dataInputs.GetBusinessImportViewRejectedRecordsModel(latest.TaskExecutionStatusID);
                Assert.Equal(new[] { "Business Import Tests HR", "Business Import Tests Beacon" }, new[] { details.BusinessImportName, details.BeaconName });
                Assert.Equal(new[] { "jdoe" }, dataInputs.GetBusinessImportRejectedRecords(latest.TaskExecutionStatusID).Select(r => r.RecordDescription));

                dataInputs.RequestBusinessAdapterImport();
                // Last() takes the newest message on the shared incoming queue, because earlier
                // requests may have left messages there too.
                Assert.Equal((int)BatchProcessExecutionType.BusinessAdapterImport, QueueFactory.Instance.GetMessages<BatchProcessMessage>("fnmsBatchProcessIncoming").Last().TaskTypeID);
            }
        }

        [Fact]
        public void ReconcilesAreRequestedAndTheirStatusShown()
        {
            using (WebHost.BeginRequest("admin"))
            {
                var session = WebHost.Resolve<IComplianceDatabaseLayer>().GetXpoSession();
                var failed = new LicenseMeasurement { MeasurementTime = new DateTime(2026, 6, 1, 2, 0, 0), MeasurementEndTime = new DateTime(2026, 6, 1, 2, 30, 0), Success = false };
                var partial = new LicenseMeasurement { MeasurementTime = new DateTime(2026, 6, 2, 2, 0, 0), MeasurementEndTime = new DateTime(2026, 6, 2, 2, 5, 0), Success = true, IsPartial = true };
                // Three measurements are saved: an older success, a failure, and a later partial
                // success.
                session.Save(new LicenseMeasurement { MeasurementTime = new DateTime(2026, 5, 31, 2, 0, 0), MeasurementEndTime = new DateTime(2026, 5, 31, 2, 30, 0), Success = true });
                session.Save(failed);
                session.Save(partial);
                var dataInputs = WebHost.Resolve<ILogic>().DataInputs;

                var status = dataInputs.GetLicenseReconciliationStatus();
                // The reported status points at the failed measurement, not at the later partial
                // run, and its Status is false.
                Assert.Equal(failed.LicenseMeasurementID, status.ReconcileId);
                Assert.False(status.Status);
                // The last successful time is expected to be earlier than the last completed time.
                Assert.True(dataInputs.GetReconcileHealth().LastSuccessful < dataInputs.GetReconcileHealth().LastCompleted);

                Guid reconcile = dataInputs.RequestLicenseReconcile(false);
                // The publisher filter here contains an embedded double quote.
                Guid withInventory = dataInputs.RequestLicenseReconcile(true, "Micro\"soft");
                var messages = QueueFactory.Instance.GetMessages<BatchProcessMessage>("fnmsBatchProcessIncoming").Where(m => m.TaskID == reconcile || m.TaskID == withInventory).ToList();
                // Only the two messages just queued are kept, by their returned task IDs. The
                // plain reconcile carries type 1 and the inventory variant type 5.
                Assert.Equal(new[] { 1, 5 }, messages.Select(m => m.TaskTypeID));
                // The plain request carries no Arguments entry. In the other, the embedded quote
                // is removed and the filter is wrapped in quotes after -overrideparams.
                Assert.Equal(new[] { null, "-overrideparams PublisherFilter=\"Microsoft\"" }, messages.Select(m => m["Arguments"]));
                // The operator login is taken from the request's user, here the admin login passed
                // to BeginRequest.
                Assert.Equal("admin", messages[0].OperatorLogin);
            }
        }

        [Fact]
        public void BeaconsAndAgentsAreOfferedForDownload()
        {
            using (WebHost.BeginRequest("admin"))
            {
                var session = WebHost.Resolve<IComplianceDatabaseLayer>().GetXpoSession();
                var windows = new AvailablePackage { AvailablePackageTypeID = (int)AvailablePackageType.Agent, FullName = "agents/14.2/managesoft.msi", Version = "14.2", Build = "1180", WebUIRelativeURL = "Download/Agents/managesoft.msi" };
                // The second package has no Build value, unlike the first.
                var linux = new AvailablePackage { AvailablePackageTypeID = (int)AvailablePackageType.Agent, FullName = "agents/14.2/managesoft.rpm", Version = "14.2", WebUIRelativeURL = "Download/Agents/managesoft.rpm" };
                session.Save(windows);
                session.Save(linux);
                var dataInputs = WebHost.Resolve<ILogic>().DataInputs;
                // The format lookup strategy is found by its full type name in the service's
                // assembly and built through the MVC dependency resolver. Without the throw flag,
                // a wrong name gives null here.
                var formats = (ICustomValueRangeLookupStrategy)DependencyResolver.Current.GetService(typeof(DataInputsService).Assembly.GetType("Welrotec.Web.Logic.Services.DataInputs.InventorySpreadsheetFormatRangeLookupStrategy"));

                // -1 is the default selected beacon version. The beacon versions lookup below also
                // puts -1 first.
                Assert.Equal(-1, dataInputs.GetDownloadBeaconModel().SelectedBeaconVersion);
                Assert.Equal("https://docs.welrotec.example/beacon/release-notes", dataInputs.GetBeaconReleaseNotesUrl());
                // Each package's manual download path is expected to be its WebUIRelativeURL, as
                // saved above.
                Assert.Equal(new[] { "Download/Agents/managesoft.msi", "Download/Agents/managesoft.rpm" }, new[] { dataInputs.GetManualAgentDownloadPath(windows.AvailablePackageID), dataInputs.GetManualAgentDownloadPath(linux.AvailablePackageID) });
                IList<KeyValuePair<object, string>> entries = formats.Lookup();
                Assert.Equal(new KeyValuePair<object, string>(SpreadsheetFileFormat.CSV, "Comma-separated values (.csv)"), entries.First());
                // The display texts must already be in current-culture order. Sorting them must
                // not change the sequence.
                Assert.Equal(entries.Select(e => e.Value).OrderBy(v => v, StringComparer.CurrentCulture), entries.Select(e => e.Value));
                // The Unknown format is left out of the offered entries.
                Assert.DoesNotContain(entries, e => (SpreadsheetFileFormat)e.Key == SpreadsheetFileFormat.Unknown);
                // Only entries whose text starts with the version are kept. Their keys must be the
                // two saved package IDs, in save order.
                Assert.Equal(new object[] { windows.AvailablePackageID, linux.AvailablePackageID }, DownloadLookup("DownloadManualAgentRangeLookupStrategy").Lookup()
                    .Where(a => a.Value.StartsWith("14.2")).Select(a => a.Key));
                Assert.Equal(-1, DownloadLookup("DownloadBeaconVersionsRangeLookupStrategy").Lookup().First().Key);
            }
        }

        [Fact]
        public void BatchProcessesAreCreatedAndTheirExecutionsFollowed()
        {
            using (WebHost.BeginRequest("admin"))
            {
                var session = WebHost.Resolve<IComplianceDatabaseLayer>().GetXpoSession();
                var batchProcesses = WebHost.Resolve<IBatchProcessService>();

                Guid task = Guid.NewGuid();
                // Create returns the task ID it was given and queues a message for it.
                Assert.Equal(task, batchProcesses.Create(BatchProcessExecutionType.PurchaseOrderLineImport, task, new { FileName = "orders.csv" }));
                BatchProcessMessage message = QueueFactory.Instance.GetMessages<BatchProcessMessage>("fnmsBatchProcessIncoming").Single(m => m.TaskID == task);
                // The queued message carries type 2, the request's login, and the FileName
                // property of the anonymous object as a keyed entry.
                Assert.Equal(new object[] { 2, "admin", "orders.csv" }, new object[] { message.TaskTypeID, message.OperatorLogin, message["FileName"] });
                Guid schedule = Guid.NewGuid();
                // A schedule update goes to a different queue as a control message. The returned
                // ID identifies that message.
                Guid controlID = batchProcesses.SendScheduleUpdateMessage(schedule);
                Assert.Equal(schedule, QueueFactory.Instance.GetMessages<ControlMessage>("fnmsExpress").Single(m => m.MessageID == controlID).ScheduleGuid);

                var done = new BatchProcessExecution { BatchProcessTypeID = 44, OperatorLogin = "admin", StartTime = new DateTime(2026, 7, 1), EndDate = new DateTime(2026, 7, 1, 0, 10, 0) };
                var running = new BatchProcessExecution { BatchProcessTypeID = 44, OperatorLogin = "admin", StartTime = new DateTime(2026, 7, 2) };
                session.Save(done);
                session.Save(running);
                // The running execution has no EndDate, so it counts as pending. The second
                // argument is passed as it stands.
                Assert.Equal(running.BatchProcessExecutionID, batchProcesses.GetMostRecentPendingProcessExecution(44, 41).BatchProcessExecutionID);
                // Only the execution with an EndDate counts as completed.
                Assert.Equal(done.BatchProcessExecutionID, batchProcesses.GetMostRecentCompletedBatchProcessExecution(44).BatchProcessExecutionID);
                // The open execution is ended before the scope closes, so it no longer counts as
                // pending for type 44.
                running.EndDate = new DateTime(2026, 7, 2, 0, 5, 0);
                session.Save(running);
            }
        }

        [Fact]
        public void AReconcilePendingIsShownSoThatItIsNotRequestedTwice()
        {
            using (WebHost.BeginRequest("admin"))
            {
                var session = WebHost.Resolve<IComplianceDatabaseLayer>().GetXpoSession();
                var dataInputs = WebHost.Resolve<ILogic>().DataInputs;
                // An open execution of the inventory-import type is enough to mark a license
                // reconcile as pending.
                var pending = new BatchProcessExecution { BatchProcessTypeID = (int)BatchProcessExecutionType.InventoryImport, OperatorLogin = "admin", StartTime = new DateTime(2026, 8, 1) };
                session.Save(pending);

                Assert.True(dataInputs.HasPendingLicenseReconcile());
                // The status model reports the same pending state, so a second request can be held
                // back.
                Assert.True(dataInputs.GetLicenseReconciliationStatus().HasPendingReconcile);

                // Ending the execution clears the pending state for the tests that follow.
                pending.EndDate = new DateTime(2026, 8, 1, 0, 20, 0);
                session.Save(pending);
            }
        }

        [Fact]
        public void ACompletedExecutionLeavesThePendingList()
        {
            using (WebHost.BeginRequest("admin"))
            {
                var session = WebHost.Resolve<IComplianceDatabaseLayer>().GetXpoSession();
                var batchProcesses = WebHost.Resolve<IBatchProcessService>();
                var first = new BatchProcessExecution { BatchProcessTypeID = 39, OperatorLogin = "admin", StartTime = new DateTime(2026, 9, 1) };
                var second = new BatchProcessExecution { BatchProcessTypeID = 39, OperatorLogin = "admin", StartTime = new DateTime(2026, 9, 2) };
                session.Save(first);
                session.Save(second);

                second.EndDate = new DateTime(2026, 9, 2, 0, 15, 0);
                session.Save(second);
                // The first execution started earlier but is still the most recent pending one,
                // because the later execution has ended.
                Assert.Equal(first.BatchProcessExecutionID, batchProcesses.GetMostRecentPendingProcessExecution(39).BatchProcessExecutionID);
                first.EndDate = new DateTime(2026, 9, 2, 0, 30, 0);
                session.Save(first);
                Assert.False(batchProcesses.HasPendingProcessExecution(39));
                // The first execution ended after the second, though it started a day earlier, and
                // is expected as the most recent completed one.
                Assert.Equal(first.BatchProcessExecutionID, batchProcesses.GetMostRecentCompletedBatchProcessExecution(39).BatchProcessExecutionID);
            }
        }

        /// <summary>
        /// Resolves a lookup strategy by its short type name within the data-inputs namespace. The
        /// true flag makes a misspelled name throw instead of yielding null.
        /// </summary>
        private static ICustomValueRangeLookupStrategy DownloadLookup(string name)
        {
            return (ICustomValueRangeLookupStrategy)DependencyResolver.Current.GetService(typeof(DataInputsService).Assembly.GetType("Welrotec.Web.Logic.Services.DataInputs." + name, true));
        }
    }
}
