/*
 * Integration tests of the reports service covering folders, report builder reports, report runs,
 * filters and the rule for deleting folders. Each test opens its request through
 * BeginReportsRequest, which grants the modify permission and pushes controller data naming the
 * Reports controller into the request items. CreateFolder stores a folder and finds its key again
 * by its unique name. VendorReport builds an unsaved report on the Vendor object with the given
 * columns in order. Rows and PropertyNames reflect over the row type of results or schemas and
 * keep only the properties it declares itself, leaving out SnapshotRowID. Vendor rows come from
 * VendorTestData.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using GalveTix.Compliance.Database.API;
using Welrotec.Web.Core.Display;
using Welrotec.Web.Data.ViewModels;
using Welrotec.Web.Data.ViewModels.Reports;
using Welrotec.Web.Logic.Example;
using Welrotec.Web.Logic.Persistence;
using Welrotec.Web.Logic.Services;
using Welrotec.Web.Logic.Services.Reports;
using Xunit;

namespace Welrotec.Web.Logic.Tests
{
    /// <summary>
    /// Each test uses its own name prefix so lookups by title or folder name find only its own
    /// rows.
    /// </summary>
    public class ReportTests
    {
        /// <summary>
        /// The built-in folder that holds the reports built in the report builder (see ComplianceDatabase.json).
        /// </summary>
        private const int c_CustomReportsFolderID = 2;

        [Fact]
        public void ReportFoldersAreCreatedRenamedAndDeleted()
        {
            using (BeginReportsRequest("admin"))
            {
                IReportsService reports = WebHost.Resolve<ILogic>().Reports;
                // The new folders sit under the custom reports folder.
                int budget = CreateFolder(reports, c_CustomReportsFolderID, "Folder Tests Budget");
                int audits = CreateFolder(reports, c_CustomReportsFolderID, "Folder Tests Audits");
                // Yearly is nested one level below budget, which makes the tree three levels deep
                // under the root.
                int yearly = CreateFolder(reports, budget, "Folder Tests Yearly");

                reports.RenameSearchFolder(audits, "Folder Tests Audit Trail");

                Assert.Equal("Folder Tests Audit Trail", Folders(reports).Single(f => f.Id == audits).TreeName);
                // The parents run from nearest to root: yearly is under budget, budget is under 2,
                // and 2 is under 1.
                Assert.Equal(new[] { budget, c_CustomReportsFolderID, 1 }, reports.CalculateParentIDsForFolder(yearly));
                // With false, folder 2's folders leave out yearly, which sits a level further
                // down.
                Assert.DoesNotContain(reports.GetReportFolders(c_CustomReportsFolderID, false), f => f.Id == yearly);

                reports.DeleteSearchFolder(budget);

                // Deleting budget also removes yearly, which was nested in it.
                Assert.DoesNotContain(Folders(reports), f => f.Id == budget || f.Id == yearly);
                Assert.Contains(Folders(reports), f => f.Id == audits);
            }
        }

        [Fact]
        public void ReportsAreSavedListedClonedAndDeletedWithTheirSchemaAndObjects()
        {
            using (BeginReportsRequest("admin"))
            {
                IReportsService reports = WebHost.Resolve<ILogic>().Reports;
                // Reports here are stored through the persistence strategy instead of the
                // service's SaveReport.
                var strategy = WebHost.Resolve<ReportBuilderPersistenceStrategy>();
                int folder = CreateFolder(reports, c_CustomReportsFolderID, "Report Tests Folder");
                ReportBuilderView cities = VendorReport(reports, folder, "Report Tests Cities", null, "VendorName", "VendorCity");
                ReportBuilderView countries = VendorReport(reports, folder, "Report Tests Countries", null, "VendorName", "VendorCountry");
                strategy.Save(cities);
                strategy.Save(countries);

                // The clone is a new unsaved report and gets its own key only once it is saved.
                ReportBuilderView clone = reports.CloneReportForEdit(cities.Id);
                strategy.Save(clone);

                // The clone's title is the source title plus " *".
                Assert.Equal(new[] { "Report Tests Cities", "Report Tests Cities *", "Report Tests Countries" }, reports.GetReports(folder, null).Select(r => r.Title).OrderBy(t => t));
                // With no folder, the search text matches titles across all folders, so only the
                // countries report is found.
                Assert.Equal(new[] { countries.Id }, reports.GetReports(null, "Tests Countries").Select(r => r.Id));
                // The clone keeps the source's columns, shown by display name in position order.
                Assert.Equal(new[] { "Vendor name", "City" }, reports.GetReportForEdit(clone.Id).SelectedObjects.Single().Columns.OrderBy(c => c.Position).Select(c => c.DisplayName));
                Assert.True(reports.IsReportEditable(clone.Id));
                Assert.Equal("Report Tests Countries", reports.GetReportInfo(countries.Id).Title);
                // The schema's row type has one property for each column, in column order.
                Assert.Equal(new[] { "VendorName", "VendorCountry" }, PropertyNames(reports.GetReportSchema(countries)));
                ReportBuilderSystemObjectModel vendor = reports.GetReportObjects("Vendor").Single();
                // The Vendor object's fields are shown by display name, with the vendor name
                // labelled "Vendor name".
                Assert.Equal(new[] { "City", "Country", "Vendor name" }, vendor.Fields.Select(f => f.DisplayName));
                Assert.Equal("Contract", vendor.Links.Single().ParentObjectName);
                // The default object names pair the key "Contract" with the label "- Contracts".
                Assert.Contains(reports.GetDefaultReportObjectNames(), n => Equals(n.Key, "Contract") && n.Value == "- Contracts");

                // Several reports are deleted in one call by key.
                reports.DeleteReports(new[] { cities.Id, clone.Id });

                Assert.Equal(new[] { countries.Id }, reports.GetReports(folder, null).Select(r => r.Id));
            }
        }

        [Fact]
        public void AReportRunGivesItsResultsPreviewAndColumnValuesFromStoredRows()
        {
            using (BeginReportsRequest("admin"))
            {
                VendorTestData.SaveVendor("Run Tests Fjord AS", "Bergen", "Norway");
                VendorTestData.SaveVendor("Run Tests Polder BV", "Delft", "Netherlands");
                IReportsService reports = WebHost.Resolve<ILogic>().Reports;
                // The filter limits the run to the vendors this test stored.
                ReportBuilderView report = VendorReport(reports, c_CustomReportsFolderID, "Run Tests Vendors", "StartsWith([VendorName], 'Run Tests')", "VendorName", "VendorCity");
                reports.SaveReport(report);

                var rows = Rows(reports.GetReportResults(report.Id, new object(), true, false));
                // The preview runs the unsaved edit model and returns as many rows as the stored
                // run.
                var preview = Rows(reports.GetReportPreview<object>(report));

                Assert.Equal(new[] { "Run Tests Fjord AS|Bergen", "Run Tests Polder BV|Delft" }, rows.Select(r => r["VendorName"] + "|" + r["VendorCity"]).OrderBy(r => r));
                Assert.Equal(rows.Count, preview.Count);
                // The possible values of a column come from the stored vendor rows.
                Assert.Contains(reports.GetColumnPossibleValues("VendorCountry"), v => (string)v.Value == "Norway");
                var dropDown = WebHost.Resolve<ReportColumnValueRangeLookupStrategy>();
                ModelMetadata metadata = ModelMetadataProviders.Current.GetMetadataForType(null, typeof(string));
                // The drop-down strategy reads the column to list from the metadata's FilterKey
                // value.
                metadata.AdditionalValues["FilterKey"] = "VendorCountry";
                Assert.Contains(dropDown.Lookup(metadata), v => (string)v.Value == "Netherlands");
            }
        }

        [Fact]
        public void AReportsResultsFollowItsColumnsAndFilters()
        {
            using (BeginReportsRequest("admin"))
            {
                VendorTestData.SaveVendor("Filter Tests Alpha", "Oslo", "Norway");
                VendorTestData.SaveVendor("Filter Tests Beta", "Oslo", "Norway");
                VendorTestData.SaveVendor("Filter Tests Gamma", "Paris", "France");
                IReportsService reports = WebHost.Resolve<ILogic>().Reports;
                ReportBuilderView report = VendorReport(reports, c_CustomReportsFolderID, "Filter Tests Norway",
                    "StartsWith([VendorName], 'Filter Tests') And [VendorCountry] = 'Norway'", "VendorName", "VendorCountry");
                reports.SaveReport(report);

                var rows = Rows(reports.GetReportResults(report.Id, new object(), true, false));

                Assert.Equal(new[] { "Filter Tests Alpha", "Filter Tests Beta" }, rows.Select(r => (string)r["VendorName"]).OrderBy(n => n));
                // Each row's keys follow the report's columns in order, and the snapshot row key
                // is left out.
                Assert.Equal(new[] { "VendorName", "VendorCountry" }, rows.First().Keys);
                Assert.Equal("StartsWith([VendorName], 'Filter Tests') And [VendorCountry] = 'Norway'", reports.GetReportForEdit(report.Id).FilterExpression);
                // The filter ends with a dangling "And", so it cannot be parsed.
                ReportBuilderView unfinished = VendorReport(reports, c_CustomReportsFolderID, "Filter Tests Unfinished", "[VendorCountry] = 'Norway' And", "VendorName");
                // Any exception type is accepted, so only the failure of the save is checked.
                Assert.ThrowsAny<Exception>(() => reports.SaveReport(unfinished));
            }
        }

        [Fact]
        public void AFolderWithOnlyPublicReportsIsDeletedWithThemAndOneWithAnothersPrivateReportIsKept()
        {
            // These keys are kept outside the requests because each operator works in a separate
            // request.
            int shared;
            int othersPrivate;
            using (BeginReportsRequest("admin"))
            {
                var session = WebHost.Resolve<IComplianceDatabaseLayer>().GetXpoSession();
                // A second enabled operator is stored so a report can be owned by someone other
                // than admin.
                session.Save(new ComplianceOperator { OperatorLogin = "reportowner", OperatorName = "Report owner", IsEnabled = true });
                IReportsService reports = WebHost.Resolve<ILogic>().Reports;
                shared = CreateFolder(reports, c_CustomReportsFolderID, "Folder Rule Shared");
            }
            using (BeginReportsRequest("reportowner"))
            {
                IReportsService reports = WebHost.Resolve<ILogic>().Reports;
                ReportBuilderView report = VendorReport(reports, shared, "Folder Rule Private", null, "VendorName");
                // Personal access makes the report private to its owner.
                report.Access = SavedViewAccess.Personal;
                reports.SaveReport(report);
                othersPrivate = report.Id;
            }
            using (BeginReportsRequest("admin"))
            {
                IReportsService reports = WebHost.Resolve<ILogic>().Reports;
                // This folder holds only public reports.
                int single = CreateFolder(reports, c_CustomReportsFolderID, "Folder Rule Single");
                reports.SaveReport(VendorReport(reports, single, "Folder Rule Public One", null, "VendorName"));
                reports.SaveReport(VendorReport(reports, single, "Folder Rule Public Two", null, "VendorCity"));
                reports.SaveReport(VendorReport(reports, shared, "Folder Rule Public Three", null, "VendorName"));

                reports.DeleteSearchFolder(single);
                // The shared folder holds the other operator's private report as well as a public
                // one.
                reports.DeleteSearchFolder(shared);

                // The folder that held only public reports is gone.
                Assert.DoesNotContain(Folders(reports), f => f.Id == single);
                // Every public report is gone, including the one in the shared folder.
                Assert.Empty(reports.GetReports(null, "Folder Rule Public"));
                // The shared folder is kept because of the other operator's private report.
                Assert.Contains(Folders(reports), f => f.Id == shared);
            }
            using (BeginReportsRequest("reportowner"))
            {
                // The owner still sees their private report in the kept folder.
                Assert.Equal(new[] { othersPrivate }, WebHost.Resolve<ILogic>().Reports.GetReports(shared, null).Select(r => r.Id));
            }
        }

        /// <summary>
        /// A request of the reports controller (whose name the reports service checks), by an operator who may modify reports.
        /// </summary>
        private static IDisposable BeginReportsRequest(string login)
        {
            // The request is for the given login and carries the report modify permission.
            IDisposable request = WebHost.BeginRequest(login, "CMCustomViews_modify");
            // The controller data is pushed after the request begins, because it is stored in that
            // request's items.
            HttpContext.Current.Wrapper().BeginPushRequestItem(items => items.ControllerData, (IControllerData)new ReportsControllerData());
            return request;
        }

        private static int CreateFolder(IReportsService reports, int parentId, string name)
        {
            // The create call's result isn't used, so the new key is read back from the folder
            // list.
            reports.CreateSearchFolder(new ReportFolderTreeModel { ParentId = parentId, TreeName = name });
            // Single throws if the name is missing or appears more than once, so folder names must
            // be unique.
            return Folders(reports).Single(f => f.TreeName == name).Id;
        }

        private static List<ReportFolderTreeModel> Folders(IReportsService reports)
        {
            // Starting at root 1 with true lists nested folders as well, which lets lookups find
            // yearly and its siblings.
            return reports.GetReportFolders(1, true).ToList();
        }

        private static ReportBuilderView VendorReport(IReportsService reports, int folderId, string name, string filter, params string[] columns)
        {
            // The empty report is already tied to the given folder.
            ReportBuilderView report = reports.GetEmptyReportForEdit(folderId);
            report.Name = name;
            report.FilterExpression = filter;
            report.SelectedObjects.Add(new ReportBuilderReportObjectModel
            {
                Name = "Vendor",
                Columns = columns.Select((column, index) => new ReportBuilderReportFieldModel { Name = column, IsVisible = true, IsSearchable = true, Position = index }).ToList()
            });
            return report;
        }

        /// <summary>
        /// The rows of a report's results, each as its field values by name (the report's fields, less the snapshot's row key).
        /// </summary>
        private static List<Dictionary<string, object>> Rows(IEnumerable results)
        {
            // Each row is read through its runtime type, because the results are untyped.
            return results.Cast<object>()
                .Select(row => ReportFields(row.GetType()).ToDictionary(p => p.Name, p => p.GetValue(row)))
                .ToList();
        }

        private static IEnumerable<string> PropertyNames(IEnumerable schema)
        {
            // The schema is a generic collection whose single type argument is the row type.
            return ReportFields(schema.GetType().GetGenericArguments().Single()).Select(p => p.Name);
        }

        private static IEnumerable<System.Reflection.PropertyInfo> ReportFields(Type rowType)
        {
            // Only properties the row type declares itself count, so inherited ones and
            // SnapshotRowID are left out.
            return rowType.GetProperties().Where(p => p.DeclaringType == rowType && p.Name != "SnapshotRowID");
        }

        /// <summary>
        /// What the reports controller tells the logic about the request it serves.
        /// </summary>
        private sealed class ReportsControllerData : IControllerData
        {
            public ReportsControllerData()
            {
                // The route names the Reports controller and its Index action.
                var route = new RouteData();
                route.Values["controller"] = "Reports";
                route.Values["action"] = "Index";
                ControllerContext = new ControllerContext { RouteData = route };
            }

            public string SettingsContext
            {
                // The settings context matches the route, controller and then action.
                get { return "Reports/Index"; }
            }

            public ControllerContext ControllerContext { get; private set; }
        }
    }
}
