/*
 * Checks the snapshot managers, which store query results and hand them back by a context string.
 * QuerySnapshotManager works over a LINQ query of entities, ReportSnapshotManager over saved or ad
 * hoc SQL with parameters, and ReportExternalSnapshotManager over rows from a delegate. Each test
 * takes a snapshot and reads it and its QuerySnapshot info back, and some tests update or delete
 * it. Vendors are made through VendorTestData with name prefixes that keep each test's rows apart.
 * Names reads each row's Name property by reflection and sorts the values, because report rows
 * come back untyped.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GalveTix.Compliance.Database.API;
using GalveTix.Compliance.Logic.Core.API.CustomView;
using Welrotec.Web.Data.ViewModels;
using Welrotec.Web.Data.ViewModels.Reports;
using Welrotec.Web.Logic.Example;
using Welrotec.Web.Logic.Persistence;
using Welrotec.Web.Logic.Services;
using Xunit;

namespace Welrotec.Web.Logic.Tests
{
    public class QuerySnapshotTests
    {
        private const string c_VendorReportSql = "SELECT VendorID, VendorName AS [Name] FROM dbo.Vendor WHERE VendorName LIKE @Prefix ORDER BY VendorName";

        [Fact]
        public void AGridQuerySnapshotIsTakenListedReadBackUpdatedAndDeleted()
        {
            using (WebHost.BeginRequest("admin"))
            {
                int first = VendorTestData.SaveVendor("Grid Snapshot Vendor A");
                VendorTestData.SaveVendor("Grid Snapshot Vendor B");
                var session = WebHost.Resolve<IComplianceDatabaseLayer>().GetXpoSession();
                var query = session.Query<Vendor>().Where(v => v.VendorName.StartsWith("Grid Snapshot Vendor"));
                // The factory gets the query, a flag and 3600. Each later call names the context
                // the snapshot is kept under.
                var manager = WebHost.Resolve<QuerySnapshotManager<Vendor>.Factory>()(query, true, 3600);

                var taken = manager.GetQueryResults("Tests/GridSnapshot").Select(v => v.VendorName).OrderBy(n => n).ToList();
                QuerySnapshot info = manager.GetSnapshotInfo("Tests/GridSnapshot");

                Assert.Equal(new[] { "Grid Snapshot Vendor A", "Grid Snapshot Vendor B" }, taken);
                Assert.Equal("ctx://Tests/GridSnapshot", info.QueryContext);
                Assert.Equal(2, info.SnapshotRows);

                VendorTestData.RenameVendor(first, "Grid Snapshot Vendor C");
                // Only the renamed vendor's id is passed, and the returned rows show A replaced by
                // C while B stays.
                var updated = manager.UpdateSnapshot(new[] { first }, "Tests/GridSnapshot").Select(v => v.VendorName).OrderBy(n => n);

                Assert.Equal(new[] { "Grid Snapshot Vendor B", "Grid Snapshot Vendor C" }, updated);

                manager.DeleteSnapshot("Tests/GridSnapshot");

                // Once the snapshot is deleted, the info lookup returns null instead of throwing.
                Assert.Null(manager.GetSnapshotInfo("Tests/GridSnapshot"));
            }
        }

        [Fact]
        public void AReportSnapshotIsTakenFromItsQueryListedReadBackAndDeleted()
        {
            using (WebHost.BeginRequest("admin"))
            {
                VendorTestData.SaveVendor("Report Snapshot Vendor B");
                VendorTestData.SaveVendor("Report Snapshot Vendor A");
                // The saved search stores the same SQL, so the report can also be run by its id.
                var report = new ComplianceSavedSearch { SearchName = "Report snapshot vendors", SearchSQL = c_VendorReportSql, SearchSQLConnection = "Live" };
                WebHost.Resolve<IComplianceDatabaseLayer>().GetXpoSession().Save(report);
                var manager = WebHost.Resolve<Func<ReportSnapshotManager>>()();
                var queryParams = new { Prefix = "Report Snapshot Vendor %" };

                // Run ad hoc under a query context with no saved search. The snapshot is later
                // looked up with saved search id 0 and that context.
                var preview = manager.GetReportResults(c_VendorReportSql, null, queryParams, queryContext: "Tests/ReportPreview");
                // With column mappings, GetReportSchema yields an empty sequence whose element
                // type has a Name property, as the asserts below check.
                var schema = manager.GetReportSchema(c_VendorReportSql, new CustomViewColumnMappingCollection
                {
                    new CustomViewColumnMapping { ColumnName = "VendorID", FieldType = typeof(int) },
                    new CustomViewColumnMapping { ColumnName = "Name", FieldType = typeof(string) }
                });
                // generateAlways makes this run build a new snapshot. Its info is kept under the
                // context that ReportInfoModel derives from the saved search id.
                var results = manager.GetReportResults(report.ComplianceSavedSearchID, queryParams, generateAlways: true);
                QuerySnapshot info = manager.GetSnapshotInfo(report.ComplianceSavedSearchID, ReportInfoModel.GetQueryContext(report.ComplianceSavedSearchID));

                Assert.Equal(new[] { "Report Snapshot Vendor A", "Report Snapshot Vendor B" }, Names(preview));
                Assert.Empty(schema);
                Assert.NotNull(schema.GetType().GetGenericArguments()[0].GetProperty("Name"));
                Assert.Equal(new[] { "Report Snapshot Vendor A", "Report Snapshot Vendor B" }, Names(results));
                Assert.Equal(2, info.SnapshotRows);
                Assert.Equal(report.ComplianceSavedSearchID, info.ComplianceSavedSearchIDNullable);
                Assert.True(manager.TestFNMPSnapshotDatabaseConnection());

                // The first call clears the saved search's snapshots. After the second, which is
                // given two contexts and 0, the preview taken under Tests/ReportPreview is no
                // longer found.
                manager.DeleteSnapshots(report.ComplianceSavedSearchID);
                manager.DeleteSnapshots("Tests/Report", "Tests/ReportOther", 0);

                Assert.Null(manager.GetSnapshotInfo(report.ComplianceSavedSearchID, ReportInfoModel.GetQueryContext(report.ComplianceSavedSearchID)));
                Assert.Null(manager.GetSnapshotInfo(0, "Tests/ReportPreview"));
            }
        }

        [Fact]
        public void AnExternalReportSnapshotIsTakenFromItsDataAndReadBack()
        {
            using (WebHost.BeginRequest("admin"))
            {
                VendorTestData.SaveVendor("External Snapshot Vendor A");
                VendorTestData.SaveVendor("External Snapshot Vendor B");
                var report = new ComplianceSavedSearch { SearchName = "External snapshot vendors", SearchSQLConnection = "Live" };
                WebHost.Resolve<IComplianceDatabaseLayer>().GetXpoSession().Save(report);
                var vendors = WebHost.Resolve<ILogic>().Vendors;
                // The factory takes a delegate that yields the rows, so the snapshot is filled
                // from vendor list models rather than from SQL.
                var manager = WebHost.Resolve<ReportExternalSnapshotManager<VendorListModel>.Factory>()(
                    () => vendors.GetAllVendors().Where(v => v.Name.StartsWith("External Snapshot Vendor")));

                // The rows come back untyped and are cast to VendorListModel, the type passed as
                // the last argument.
                var results = manager.GetReportResults(report.ComplianceSavedSearchID, null, true, false, true, null, null, typeof(VendorListModel)).Cast<VendorListModel>();

                Assert.Equal(new[] { "External Snapshot Vendor A", "External Snapshot Vendor B" }, results.Select(v => v.Name).OrderBy(n => n));
                Assert.Equal(2, manager.GetSnapshotInfo(report.ComplianceSavedSearchID, ReportInfoModel.GetQueryContext(report.ComplianceSavedSearchID)).SnapshotRows);
            }
        }

        [Fact]
        public void ASnapshotKeepsTheRowsItTookAfterTheRowsChange()
        {
            using (WebHost.BeginRequest("admin"))
            {
                int first = VendorTestData.SaveVendor("Kept Snapshot Vendor A");
                VendorTestData.SaveVendor("Kept Snapshot Vendor B");
                var manager = WebHost.Resolve<ReportSnapshotManager>();
                var queryParams = new { Prefix = "Kept Snapshot Vendor %" };
                // This first call takes the snapshot. After the rename, the same call still
                // returns A and B from it, and only with generateAlways does it return the current
                // B and C.
                manager.GetReportResults(c_VendorReportSql, null, queryParams, queryContext: "Tests/KeptSnapshot");

                VendorTestData.RenameVendor(first, "Kept Snapshot Vendor C");

                Assert.Equal(new[] { "Kept Snapshot Vendor A", "Kept Snapshot Vendor B" }, Names(manager.GetReportResults(c_VendorReportSql, null, queryParams, queryContext: "Tests/KeptSnapshot")));
                Assert.Equal(new[] { "Kept Snapshot Vendor B", "Kept Snapshot Vendor C" }, Names(manager.GetReportResults(c_VendorReportSql, null, queryParams, generateAlways: true, queryContext: "Tests/KeptSnapshot")));
            }
        }

        private static IEnumerable<string> Names(IEnumerable rows)
        {
            return rows.Cast<object>().Select(row => (string)row.GetType().GetProperty("Name").GetValue(row)).OrderBy(n => n).ToList();
        }
    }
}
