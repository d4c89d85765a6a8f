/*
 * Tests the management dashboard service and two chart helpers. The dashboard tests open requests
 * under different operators and permission sets, add and save widgets, and check that a template
 * copies and restores an operator's layout. The figure tests read a count first, store rows
 * directly or through persistence strategies, then check that the count moved by exactly what was
 * stored, so rows already in the database do not matter. NewLicense and Consume build licences
 * with extra entitlements and one allocation per used computer. The drill-through test works only
 * on objects in memory.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using GalveTix.Compliance.Database.API;
using Welrotec.Web.Core.Models;
using Welrotec.Web.Data.ViewModels;
using Welrotec.Web.Logic.Example;
using Welrotec.Web.Logic.Persistence;
using Welrotec.Web.Logic.Services;
using Welrotec.Web.Logic.Services.FNMEA;
using Welrotec.Web.Logic.Services.Management;
using Welrotec.Web.Logic.Services.Reports;
using Xunit;

namespace Welrotec.Web.Logic.Tests
{
    public class ManagementTests
    {
        [Fact]
        public void DashboardWidgetsAndTemplatesAreSavedAndRead()
        {
            int other;
            // The second operator's account is created in its own admin request before any request
            // runs as that operator.
            using (WebHost.BeginRequest("admin"))
            {
                other = AccountTests.NewAccount(WebHost.Resolve<ILogic>().Accounts, "managementtests.other", "Other");
            }
            using (WebHost.BeginRequest("managementtests.other", "Management_ContractExpire"))
            {
                IManagementService management = WebHost.Resolve<ILogic>().ManagementDashboard;
                // Each dashboard test here calls GetDashboardInfo before
                // AddComplianceOperatorWidgets.
                management.GetDashboardInfo();
                management.AddComplianceOperatorWidgets(new[] { 3 });
            }
            using (WebHost.BeginRequest("admin", "Management_LicenseCompliance", "Management_ContractExpire"))
            {
                var session = WebHost.Resolve<IComplianceDatabaseLayer>().GetXpoSession();
                // The other operator's widget orders are read before admin changes anything, so
                // they can be compared afterwards.
                int[] othersOrder = session.Query<ComplianceOperatorDashboardWidget>().Where(w => w.ComplianceOperatorID == other).Select(w => w.DisplayOrder).ToArray();
                IManagementService management = WebHost.Resolve<ILogic>().ManagementDashboard;
                management.GetDashboardInfo();
                management.AddComplianceOperatorWidgets(new[] { 1, 3 });
                // Another operator's dashboard is left as it was.
                Assert.Equal(othersOrder, session.Query<ComplianceOperatorDashboardWidget>().Where(w => w.ComplianceOperatorID == other).Select(w => w.DisplayOrder));

                DashboardModel dashboard = management.GetDashboardInfo();
                // Widget 1 leads, then widget 3, matching the two permissions of this request, and
                // the first widget spans two columns.
                Assert.Equal(new[] { "Management/LicenseCompliance", "Management/ContractExpire" }, dashboard.Widgets.Take(2).Select(w => w.Action));
                Assert.Equal(2, dashboard.Widgets[0].ColumnSpan);

                // The GUID keeps the template name apart from those left by earlier runs.
                management.CreateDashboardTemplateFromCurrentOperatorDashboard("Managers " + Guid.NewGuid());
                dashboard = management.GetDashboardInfo();
                // The new template's ID is found by matching the operator's template name against
                // the dropdown entries.
                int templateID = dashboard.AvailableDashboardTemplates.ValueRange.Single(t => t.Value == dashboard.OperatorDashboardInfo.DashboardTemplateName).Key;
                Assert.False(dashboard.OperatorDashboardInfo.IsModified);

                WidgetDetail contracts = dashboard.Widgets.First(w => w.DashboardWidgetID == 3);
                // Saving with only the contract widget's row, at order 1, leaves that one widget
                // and marks the dashboard as changed from its template.
                management.SaveDashboard(new Dictionary<int, int> { { contracts.ComplianceOperatorDashboardWidgetID, 1 } });
                dashboard = management.GetDashboardInfo();
                Assert.Equal(new[] { 3 }, dashboard.Widgets.Select(w => w.DashboardWidgetID));
                Assert.True(dashboard.OperatorDashboardInfo.IsModified);

                // Restoring from the template brings back widgets 1 and 3 and clears the modified
                // flag.
                management.ReplaceCurrentDashboardFromTemplate(templateID);
                dashboard = management.GetDashboardInfo();
                Assert.Equal(new[] { 1, 3 }, dashboard.Widgets.Take(2).Select(w => w.DashboardWidgetID));
                Assert.False(dashboard.OperatorDashboardInfo.IsModified);

                management.DeleteDashboardTemplate(templateID);
                Assert.DoesNotContain(management.GetDashboardInfo().AvailableDashboardTemplates.ValueRange, t => t.Key == templateID);
            }
        }

        [Fact]
        public void TheContractFiguresCountTheContractsDueWithinThirtyDays()
        {
            using (WebHost.BeginRequest("admin", "CMContracts_create", "CMContracts_modify"))
            {
                IManagementService management = WebHost.Resolve<ILogic>().ManagementDashboard;
                // Counts taken before the contracts are stored, so the asserts compare against
                // them.
                int expiring = management.GetContractExpire().ContractsCount;
                int renewals = management.GetContractRenewals().ContractsCount;
                int reviews = management.GetContractReviews().ContractsCount;

                var strategy = WebHost.Resolve<ContractEditPersistenceStrategy>();
                // With days 10 the expiry is in 10 days, the renewal in 5 and the review in 35;
                // with days 100 they are 100, 95 and 125.
                foreach (int days in new[] { 10, 100 })
                {
                    ContractEditModel contract = strategy.LoadEmpty(ContractType.General);
                    contract.ContractNo = "DB-" + days;
                    contract.ExpiryDate = DateTime.Today.AddDays(days);
                    contract.NextRenewalDate = DateTime.Today.AddDays(days - 5);
                    contract.ReviewDate = DateTime.Today.AddDays(days + 25);
                    strategy.Save(contract);
                }

                ContractExpire expire = management.GetContractExpire();
                // Inside the 30-day window, only the 10-day contract's expiry and renewal count,
                // and neither review does, so reviews stay the same.
                Assert.Equal(30, expire.Days);
                Assert.Equal(expiring + 1, expire.ContractsCount);
                Assert.Equal(renewals + 1, management.GetContractRenewals().ContractsCount);
                Assert.Equal(reviews, management.GetContractReviews().ContractsCount);
            }
        }

        [Fact]
        public void TheComputerAndPurchaseFiguresCountTheStoredRows()
        {
            using (WebHost.BeginRequest("admin"))
            {
                IManagementService management = WebHost.Resolve<ILogic>().ManagementDashboard;
                ComputersWidgetModel computers = management.GetComputers();
                int unresolved = management.GetUnresolvedPurchases().UnresolvedPurchases;

                var session = WebHost.Resolve<IComplianceDatabaseLayer>().GetXpoSession();
                session.Save(new ComplianceComputer { ComputerName = "DASH-NEW", CreationDate = DateTime.Today, InventoryDate = DateTime.Today });
                // Inventory six years ago is 72 months, beyond the 60-month window checked below,
                // so only this computer adds to the missing count.
                session.Save(new ComplianceComputer { ComputerName = "DASH-OLD", CreationDate = DateTime.Today.AddYears(-8), InventoryDate = DateTime.Today.AddYears(-6) });
                // Of the two details, only the one with status 1 is expected to add to the
                // unresolved count.
                session.Save(new PurchaseOrderDetail { ItemDescription = "Open", PurchaseOrderDetailStatusID = 1 });
                session.Save(new PurchaseOrderDetail { ItemDescription = "Cancelled", PurchaseOrderDetailStatusID = 3 });

                ComputersWidgetModel now = management.GetComputers();
                Assert.Equal(60, now.Months);
                Assert.Equal(computers.NewComputers + 1, now.NewComputers);
                Assert.Equal(computers.MissingComputers + 1, now.MissingComputers);
                Assert.Equal(unresolved + 1, management.GetUnresolvedPurchases().UnresolvedPurchases);
            }
        }

        [Fact]
        public void TheLicenceFiguresFollowEachLicencesEntitlementsAndConsumption()
        {
            using (WebHost.BeginRequest("admin", "CMLicenses_create", "CMLicenses_modify"))
            {
                IManagementService management = WebHost.Resolve<ILogic>().ManagementDashboard;
                LicenseComplianceWidgetModel compliance = management.GetLicenseCompliance();
                int optimisable = management.GetLicenseOptimisation().OptimisableLicenses;
                List<LicenseCoverage> coverage = management.GetLicenseCoverage().Coverage;

                // "Over" has 3 entitlements and 5 used computers, so it is in breach; "Under" has
                // 10 and uses 3, so it is compliant.
                Consume(NewLicense("Dashboard Over", 3), 5);
                Consume(NewLicense("Dashboard Under", 10), 3);

                LicenseComplianceWidgetModel now = management.GetLicenseCompliance();
                Assert.Equal(new[] { compliance.Licenses + 2, compliance.InBreach + 1, compliance.Compliant + 1 }, new[] { now.Licenses, now.InBreach, now.Compliant });
                LicenseOptimisationWidgetModel optimisation = management.GetLicenseOptimisation();
                // The threshold is 5, and exactly one of the two new licences adds to the
                // optimisable count; Under leaves 7 entitlements unused.
                Assert.Equal(new[] { 5, optimisable + 1 }, new[] { optimisation.LicenseOptimisationThreshold, optimisation.OptimisableLicenses });
                List<LicenseCoverage> nowCoverage = management.GetLicenseCoverage().Coverage;
                Assert.Equal(new[] { "Licensed", "Unlicensed" }, nowCoverage.Select(c => c.Name));
                // Licensed grows by 6, which is Over's 3 covered plus Under's 3; Unlicensed grows
                // by 2, which is Over's 5 used minus its 3 entitlements.
                Assert.Equal(new[] { coverage[0].Count + 6, coverage[1].Count + 2 }, nowCoverage.Select(c => c.Count));
            }
        }

        [Fact]
        public void AWidgetWhoseActionTheOperatorMayNotUseIsLeftOut()
        {
            // Widget 2 is added while the request holds the unauthorised installations permission,
            // so it is listed and offered.
            using (WebHost.BeginRequest("admin", "Management_UnauthorizedInstallations"))
            {
                IManagementService management = WebHost.Resolve<ILogic>().ManagementDashboard;
                management.GetDashboardInfo();
                management.AddComplianceOperatorWidgets(new[] { 2 });
                DashboardModel dashboard = management.GetDashboardInfo();
                Assert.Contains(dashboard.Widgets, w => w.DashboardWidgetID == 2);
                Assert.Contains(dashboard.AvailableWidgets.ValueRange, w => w.Key == 2);
            }
            // The same operator without that permission no longer sees widget 2 and is offered
            // only widget 1.
            using (WebHost.BeginRequest("admin", "Management_LicenseCompliance"))
            {
                DashboardModel dashboard = WebHost.Resolve<ILogic>().ManagementDashboard.GetDashboardInfo();
                Assert.DoesNotContain(dashboard.Widgets, w => w.DashboardWidgetID == 2);
                Assert.Equal(new[] { 1 }, dashboard.AvailableWidgets.ValueRange.Select(w => w.Key));
            }
        }

        [Fact]
        public void TheBreakdownTypeDropDownListsTheFNMEABreakdowns()
        {
            using (WebHost.BeginRequest("admin"))
            {
                var lookup = WebHost.Resolve<FNMEABreakdownTypeValueRangeLookupStrategy>();
                // The lookup is given MVC metadata for FeatureUsageSummaryParams, with no model
                // instance.
                var metadata = ModelMetadataProviders.Current.GetMetadataForType(null, typeof(FeatureUsageSummaryParams));

                var entries = lookup.Lookup(metadata);

                Assert.Contains(entries, e => Equals(e.Key, "userHost") && e.Value == "User host");
                Assert.Contains(entries, e => Equals(e.Key, "featureVersion") && e.Value == "Feature version");
                // Thirteen entries, keyed by names such as "userHost", each with a spaced label.
                Assert.Equal(13, entries.Count);
            }
        }

        [Fact]
        public void DrillThroughKeepsThePathUpToThePointDrilledAndGivesEachPointItsRange()
        {
            var january = new DateTime(2014, 1, 1);
            // The stored path has two crumbs, 7 and 9; the current point is 42, and its period
            // starts on 1 January 2014.
            var earlier = new DrillThroughBreadcrumb { Key = 7, From = new DateTime(2010, 1, 1), To = new DateTime(2014, 12, 31), Label = "2010 - 2014" };
            var later = new DrillThroughBreadcrumb { Key = 9, From = january, To = january.AddDays(2), Label = "stale" };
            var queryParams = new DrillThroughSampleParams
            {
                DataPointKey = 42,
                Period = new DateRange { From = january, To = january.AddDays(30) },
                Path = Newtonsoft.Json.JsonConvert.SerializeObject(new[] { earlier, later })
            };
            var series = new[]
            {
                new MultipleSeriesChartModel
                {
                    SeriesName = "Peak Usage",
                    SeriesData = new List<SeriesChartModel>
                    {
                        new SeriesChartModel { DataPointKey = 1, DataPointDate = january, DataPointValue = 5 },
                        new SeriesChartModel { DataPointKey = 2, DataPointDate = january.AddDays(10), DataPointValue = 6 }
                    }
                }
            };

            // The options are "Days" and "Weeks", and index 1 is passed as the chosen one.
            var state = DrillThroughChartStateBuilder.Create(queryParams, series, new[] { "Days", "Weeks" }, 1).BuildChartState();

            // Both stored crumbs are kept and 42 is added at the end.
            Assert.Equal(new[] { 7, 9, 42 }, state.Path.Select(p => p.Key));
            // The added crumb's label is the period start in year-month format.
            Assert.Equal(january.ToString("Y"), state.Path.Last().Label);
            // One point for each of the two data points in the single series.
            Assert.Equal(2, state.Points.Count());
            Assert.Equal(1, state.SelectedOptionIndex);
        }

        /// <summary>
        /// The entitlement count is stored as extra entitlements on an empty type 1 licence, and
        /// the ID read back is the one the save gives the model.
        /// </summary>
        private static int NewLicense(string name, int entitlements)
        {
            LicenseEditModel model = WebHost.Resolve<ILogic>().Licenses.GetEmptyLicenseForEdit(1);
            model.Name = name;
            model.LicenseTypeID = 1;
            model.Compliance.EntitlementConsumptionSection.ExtraEntitlements = entitlements;
            WebHost.Resolve<LicenseEditPersistenceStrategy>().Save(model);
            return model.SoftwareLicenseID;
        }

        /// <summary>
        /// Stores the allocations that the compliance calculation makes: one computer for each licence used.
        /// </summary>
        private static void Consume(int licenseId, int used)
        {
            var session = WebHost.Resolve<IComplianceDatabaseLayer>().GetXpoSession();
            // Computer numbers 1 to used go in as the second constructor argument; a used count of
            // 0 stores nothing.
            for (int computer = 1; computer <= used; computer++)
            {
                session.Save(new SoftwareLicenseAllocation(licenseId, computer, null, null, null, null, null) { NumberAllocated = 1, NumberUsed = 1 });
            }
        }
    }
}
