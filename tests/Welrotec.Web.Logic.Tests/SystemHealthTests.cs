/*
 * Checks that each system health widget reflects the rows this test stores: a beacon, two
 * connections of different source types, an import validation issue, one software recognition
 * import per library and a web service account. Everything runs in one admin request. Rows are
 * saved through the request's session before the health service is resolved and queried.
 */
using System;
using System.Linq;
using GalveTix.Compliance.Database.API;
using Welrotec.Web.Logic.Example;
using Welrotec.Web.Logic.Services;
using Xunit;

namespace Welrotec.Web.Logic.Tests
{
    public class SystemHealthTests
    {
        [Fact]
        public void TheSystemHealthWidgetsAreComputedFromTheStoredRows()
        {
            using (WebHost.BeginRequest("admin"))
            {
                var session = WebHost.Resolve<IComplianceDatabaseLayer>().GetXpoSession();
                // The beacon is made with null as its second argument. The beacon widget is
                // expected to list it among its issues.
                BeaconTests.CreateBeacon("HEALTH BEACON", null);
                var agent = new ComplianceConnection { ConnectionName = "Health FNMEA agent", SourceType = "FNMEA", Enabled = true, LastImportEnded = new DateTime(2026, 3, 1) };
                var platform = new ComplianceConnection { ConnectionName = "Health data platform", SourceType = "DataPlatform", Enabled = true, LastImportEnded = new DateTime(2026, 3, 2) };
                session.Save(agent);
                session.Save(platform);
                // The issue refers to the agent by the id its save assigned, so the agent must be
                // saved first. The resolver-errors list is expected to show the agent's connection
                // name.
                session.Save(new ImportValidationIssue { ComplianceConnectionID = agent.ComplianceConnectionID, Issue = "Health unresolved computer" });
                // Each widget is expected to report the version of its own library: ARL 2650, PURL
                // 410 and SKU 77.
                session.Save(new SoftwareRecognitionImport { Library = "ARL", Version = 2650, UpdatedAt = new DateTime(2026, 3, 3), IsSuccess = true });
                session.Save(new SoftwareRecognitionImport { Library = "PURL", Version = 410, UpdatedAt = new DateTime(2026, 3, 4), IsSuccess = true });
                session.Save(new SoftwareRecognitionImport { Library = "SKU", Version = 77, UpdatedAt = new DateTime(2026, 3, 5), IsSuccess = true });
                session.Save(new APIServiceAccount { Description = "Health account", AccessCount = 40 });
                var health = WebHost.Resolve<ILogic>().SystemHealth;

                // SourceTypeInternal is expected to hold the raw SourceType stored on the
                // connection.
                Assert.Contains(health.GetInventoryDataFeeds(), f => f.ConnectionName == "Health data platform" && f.SourceTypeInternal == "DataPlatform");
                Assert.NotNull(health.GetLicenseReconcile());
                Assert.Contains(health.GetBeaconStatus().BeaconIssues, b => b.BeaconName == "HEALTH BEACON");
                Assert.Contains(health.GetFNMEAAgentReportLogRotationStatus().StatusList, a => a.AgentName == "Health FNMEA agent");
                // The ARL widget reports its version as text, while PURL and SKU give numbers.
                Assert.Equal("2650", health.GetARLHealthStatus().ARLVersion);
                Assert.Equal(410, health.GetPURLHealthStatus().Version);
                Assert.Equal(77, health.GetSKUHealthStatus().Version);
                Assert.NotNull(health.GetBusinessDataInputs());
                Assert.True(health.GetDataPlatformWidget().IsConfigured);
                // Checked with at least, not equality, because other accounts and issues already
                // in the database may add to these counts.
                Assert.True(health.GetWebServiceAccountStatus().AccessCount >= 40);
                Assert.True(health.GetImportResolverErrorResult().ErrorCount >= 1);
                Assert.Contains(health.GetImportResolverErrors(), e => e.Issue == "Health unresolved computer" && e.ConnectionName == "Health FNMEA agent");
                // Both connection tests are expected to succeed against the test databases.
                Assert.True(health.TestDatabaseConnections());
                Assert.True(health.TestFNMPSnapshotDatabaseConnection());
            }
        }
    }
}
