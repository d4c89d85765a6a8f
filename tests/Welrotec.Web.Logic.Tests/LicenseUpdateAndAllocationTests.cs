/*
 * Tests licence updates proposed from a library template, the allocation and exemption of
 * unlicensed installations, licences created from a template, and recalculation that keeps ignored
 * updates. The nested Library class stores a publisher, product, title, template application,
 * metric, template usage right and a use right with 2 processors per OSE directly in one XPO
 * session. CreateLicense then makes licences through the wizard calls SetupCreateLicenseModel,
 * GetLicenseModel and SaveNewLicense, in that order. Tests change the library's use right or
 * metric through the same session and ask the service to recalculate, list, accept or ignore
 * updates. They filter each list down to their own licence IDs, because other licences may have
 * updates too.
 */
using System.Linq;
using GalveTix.Compliance.Database.API;
using Welrotec.Web.Core.Models;
using Welrotec.Web.Data.ViewModels;
using Welrotec.Web.Logic.Example;
using Welrotec.Web.Logic.Persistence;
using Welrotec.Web.Logic.Services;
using Welrotec.Web.Logic.Services.Licenses;
using Xunit;

namespace Welrotec.Web.Logic.Tests
{
    public class LicenseUpdateAndAllocationTests
    {
        [Fact]
        public void LicenceUpdatesAreProposedListedAcceptedAndIgnored()
        {
            using (WebHost.BeginRequest("admin", "CMLicenses_create", "CMLicenses_modify"))
            {
                var licenses = WebHost.Resolve<ILogic>().Licenses;
                // Each test stores its own library under a publisher name of its own.
                Library library = Library.Store(licenses, "Updates Soft");
                // Both licences are type 2 while the template usage right says type 1, so each
                // gets a LicenseType update besides its UseRight one; that gives the 4 updates for
                // two licences.
                int first = library.CreateLicense(licenses, 2);
                int second = library.CreateLicense(licenses, 2);

                // the template's use right changes in the library
                library.UseRight.NumberOfProcessorsPerOSE = 4;
                // Saving 4 in place of 2 makes the library's value differ from the value copied
                // into both licences.
                library.Session.Save(library.UseRight);
                // Only these two licences' update IDs are recalculated, so updates of other
                // licences are left as they are.
                licenses.RecalculateUpdates(licenses.GetAllLicenseUpdates(false, false).Where(u => u.SoftwareLicenseID == first || u.SoftwareLicenseID == second).Select(u => u.ID).ToArray());

                var updates = licenses.GetAllLicenseUpdates(false, false).Where(u => u.SoftwareLicenseID == first || u.SoftwareLicenseID == second).ToList();
                Assert.Equal(4, updates.Count);
                // Current and proposed values are compared as strings, here "2" and "4".
                Assert.Contains(updates, u => u.SoftwareLicenseID == first && u.ItemName == "NumberOfProcessorsPerOSE" && u.CurrentValue == "2" && u.ProposedValue == "4");

                // The first licence accepts both of its updates and the second ignores both of its
                // own.
                licenses.AcceptUpdates(updates.Where(u => u.SoftwareLicenseID == first).Select(u => u.ID).ToArray());
                licenses.IgnoreUpdates(updates.Where(u => u.SoftwareLicenseID == second).Select(u => u.ID).ToArray());

                Assert.DoesNotContain(licenses.GetAllLicenseUpdates(false, false), u => u.SoftwareLicenseID == first || u.SoftwareLicenseID == second);
                // With the first flag true, ignored updates are listed again, so both of the
                // second licence's updates come back.
                Assert.Equal(new[] { second, second }, licenses.GetAllLicenseUpdates(true, false).Where(u => u.SoftwareLicenseID == first || u.SoftwareLicenseID == second).Select(u => u.SoftwareLicenseID));

                // the accepted values are the licence's, in its form and history, listed as accepted and not proposed again
                LicenseEditModel form = WebHost.Resolve<LicenseEditPersistenceStrategy>().Load(first);
                // The accepted processors per OSE appears in the edit form as
                // MaximumVirtualProcessorPerLicense, and the accepted licence type replaces 2 with
                // 1.
                Assert.Equal(4, form.UseRights.MaximumVirtualProcessorPerLicense);
                Assert.Equal(1, library.Session.GetObjectByKey<SoftwareLicense>(first).LicenseTypeID);
                Assert.Contains(licenses.GetHistory(first), h => h.PropertyName == "NumberOfProcessorsPerOSE" && h.NewValue == "4");
                // With the second flag true, the two accepted updates stay listed for the first
                // licence.
                Assert.Equal(2, licenses.GetAllLicenseUpdates(false, true).Count(u => u.SoftwareLicenseID == first));
                // The licence now matches the library, so recalculating its old update IDs
                // proposes nothing and leaves the two accepted updates as they were.
                licenses.RecalculateUpdates(updates.Where(u => u.SoftwareLicenseID == first).Select(u => u.ID).ToArray());
                Assert.DoesNotContain(licenses.GetAllLicenseUpdates(false, false), u => u.SoftwareLicenseID == first);
                Assert.Equal(2, licenses.GetAllLicenseUpdates(false, true).Count(u => u.SoftwareLicenseID == first));

                // a later value of the template's use right and licence type is proposed in place of the accepted one, and accepted
                library.UseRight.NumberOfProcessorsPerOSE = 6;
                library.Session.Save(library.UseRight);
                // The 4 passed here is the licence type that the first licence has once the
                // updates are accepted.
                licenses.SoftwareLicenseMetricRename(library.MetricID, 4, "Updates per processor");
                // The old update IDs are recalculated, and then whatever is open for the first
                // licence is accepted.
                licenses.RecalculateUpdates(updates.Where(u => u.SoftwareLicenseID == first).Select(u => u.ID).ToArray());
                licenses.AcceptUpdates(licenses.GetAllLicenseUpdates(false, false).Where(u => u.SoftwareLicenseID == first).Select(u => u.ID).ToArray());
                Assert.Equal(6, WebHost.Resolve<LicenseEditPersistenceStrategy>().Load(first).UseRights.MaximumVirtualProcessorPerLicense);
                Assert.Equal(4, library.Session.GetObjectByKey<SoftwareLicense>(first).LicenseTypeID);
            }
        }

        [Fact]
        public void UnlicensedInstallationsAreCalculatedThenAllocatedAndExempted()
        {
            using (WebHost.BeginRequest("admin", "CMLicenses_create", "CMLicenses_modify"))
            {
                var licenses = WebHost.Resolve<ILogic>().Licenses;
                Library library = Library.Store(licenses, "Allocation Soft");
                // Two type 1 licences, so the template's licence type gives no LicenseType update
                // here.
                int first = library.CreateLicense(licenses, 1);
                int second = library.CreateLicense(licenses, 1);
                // Three computers, each with one installation of the library title; keys holds the
                // installation IDs in that order.
                int[] keys = new[] { "PC-A1", "PC-A2", "PC-A3" }.Select(name =>
                {
                    var computer = new ComplianceComputer { ComputerName = name };
                    library.Session.Save(computer);
                    var installation = new InstalledSoftware { ComplianceComputerID = computer.ComplianceComputerID, SoftwareTitleID = library.Title.SoftwareTitleID };
                    library.Session.Save(installation);
                    return installation.InstalledSoftwareID;
                }).ToArray();
                // The filter key is "A" followed by the title ID, with a null value.
                var filter = new FilterKeyValueSetCollection();
                filter.Add(new System.Collections.Generic.KeyValuePair<string, string>("A" + library.Title.SoftwareTitleID, null));

                // Each of the three unlicensed installations is listed once, and each is matched
                // to the first licence.
                var rows = licenses.GetLicensesAllocationAndExemption(filter).ToList();
                Assert.Equal(keys, rows.Select(r => r.ID));
                Assert.All(rows, r => Assert.Equal(first, r.SoftwareLicenseID));

                var allocation = new ProcessLicenseAllocationInstallationModel { ProcessAction = ProcessLicenseAllocationAction.DoAllocation, AllocationType = 1 };
                allocation.Keys.AddRange(keys.Take(2));
                // Calculating only previews: it reports 2 additions, but all 3 installations are
                // still listed afterwards; ProcessAllocations then stores the same 2.
                Assert.Equal(2, licenses.CalculateAllocationChanges(allocation).AllocationsAdded);
                Assert.Equal(3, licenses.GetLicensesAllocationAndExemption(filter).Count());
                Assert.Equal(2, licenses.ProcessAllocations(allocation).AllocationsAdded);

                // The third installation is exempted under a reason ensured by name, with the
                // exemption going to the second licence.
                var exemption = new ProcessLicenseAllocationInstallationModel
                {
                    ProcessAction = ProcessLicenseAllocationAction.DoExemption,
                    AllocationMode = ProcessLicenseAllocationMode.AllocateToAnotherLicense,
                    AllocateToLicenseID = second,
                    SoftwareLicenseExemptionReasonID = licenses.SoftwareLicenseExemptionReasonEnsureExists("Test machine").SoftwareLicenseExemptionReasonID
                };
                exemption.Keys.Add(keys[2]);
                ProcessLicenseAllocationResult result = licenses.ProcessAllocations(exemption);

                Assert.Equal(second, result.Changes.Single().SoftwareLicenseID);
                Assert.Equal(1, result.ExemptionsAdded);
                // Two installations are allocated and one is exempted, so none is left in the
                // list.
                Assert.Empty(licenses.GetLicensesAllocationAndExemption(filter));
                // The first licence holds exactly the two allocations of 1 made above.
                Assert.Equal(2, library.Session.Query<SoftwareLicenseAllocation>().Count(a => a.SoftwareLicenseID == first && a.NumberAllocated == 1));
            }
        }

        [Fact]
        public void ALicenceCreatedFromATemplateShowsItsApplicationsPurchasesProductsAndHistory()
        {
            using (WebHost.BeginRequest("admin", "CMLicenses_create", "CMLicenses_modify"))
            {
                var licenses = WebHost.Resolve<ILogic>().Licenses;
                Library library = Library.Store(licenses, "Grid Soft");
                var purchase = new PurchaseOrder { PurchaseOrderNo = "PO-GRID" };
                library.Session.Save(purchase);
                // Two details of 10 and 5 on one order; Save is called for each detail in turn.
                var details = new[] { 10, 5 }.Select(quantity => new PurchaseOrderDetail { PurchaseOrderID = purchase.PurchaseOrderID, ItemDescription = "Grid Soft Writer", Quantity = quantity }).ToList();
                details.ForEach(library.Session.Save);
                int[] detailIDs = details.Select(d => d.PurchaseOrderDetailID).ToArray();
                // Each detail gives one transaction whose non-maintenance adjustment is its
                // quantity, in the order of the IDs.
                Assert.Equal(new[] { 10, 5 }, licenses.GetPurchaseTransactionsForLicenseCreation(detailIDs).Select(p => p.AdjustmentCountNonMaintenance.Value));

                // A second licence of the same title without purchases, which is expected later as
                // an additional application of the first.
                int other = library.CreateLicense(licenses, 1, null);
                // The detail IDs are joined with spaces, e.g. "31 32", as SelectedPurchaseIDs.
                int licenseID = library.CreateLicense(licenses, 1, string.Join(" ", detailIDs));

                Assert.Equal(new[] { 10, 5 }, licenses.GetPurchases(licenseID, null).Select(p => p.AdjustmentCountNonMaintenance.Value));
                var purchases = WebHost.Resolve<ILogic>().Purchases;
                // Once the licence is created, the two details show up as processed for it with
                // their quantities and no longer show up as pending.
                Assert.Equal(new[] { 10, 5 }, purchases.GetProcessedPurchases().Where(p => p.SoftwareLicenseID == licenseID).Select(p => p.Quantity));
                Assert.DoesNotContain(purchases.GetAllPendingPurchases(), p => detailIDs.Contains(p.PurchaseOrderDetailID));
                // The template's title is both the licence's application and a manual application.
                Assert.Equal(new[] { library.Title.SoftwareTitleID }, licenses.GetApplications(licenseID, null).Select(a => a.SoftwareTitleID));
                Assert.Equal(new[] { library.Title.SoftwareTitleID }, licenses.GetManualApplications(licenseID, null).Select(a => a.SoftwareTitleID));
                Assert.Equal(new[] { other }, licenses.GetAdditionalApplications(licenseID, null).Select(a => a.SoftwareLicenseID));
                Assert.Single(licenses.GetSoftwareLicenseProductsByLicenseID(licenseID, null));
                int[] productIDs;
                // GetOnlySoftwareLicenseProductByLicenseID also returns product IDs through an out
                // parameter, which is not checked here.
                Assert.NotNull(licenses.GetOnlySoftwareLicenseProductByLicenseID(licenseID, null, out productIDs));
                Assert.Contains(licenses.GetHistory(licenseID), h => h.Action == "Created");
                // The restrictions are passed as unsaved additions of the group IDs "1." and "2.",
                // which resolve to the names of those groups.
                var restrictions = new ListChanges<string>();
                restrictions.Added.AddRange(new[] { "1.", "2." });
                Assert.Equal(new[] { "Locations", "Corporate Units" }, licenses.GetRestriction(licenseID, restrictions).Select(r => r.Name));
            }
        }

        [Fact]
        public void RecalculationProposesTheTemplatesValuesAgainButKeepsIgnoredUpdates()
        {
            using (WebHost.BeginRequest("admin", "CMLicenses_create", "CMLicenses_modify"))
            {
                var licenses = WebHost.Resolve<ILogic>().Licenses;
                Library library = Library.Store(licenses, "Rule Soft");
                int open = library.CreateLicense(licenses, 2);
                int ignored = library.CreateLicense(licenses, 2);
                // All open update IDs of both licences are collected before any are ignored, so
                // the recalculation below also covers the ignored ones.
                string[] ids = licenses.GetAllLicenseUpdates(false, false).Where(u => u.SoftwareLicenseID == open || u.SoftwareLicenseID == ignored).Select(u => u.ID).ToArray();
                // An update ID holds its licence ID between underscores, so this picks only the
                // ignored licence's updates.
                licenses.IgnoreUpdates(ids.Where(id => id.Contains("_" + ignored + "_")).ToArray());

                library.UseRight.NumberOfProcessorsPerOSE = 8;
                library.Session.Save(library.UseRight);
                // The new value 8 changes only the use right; the template's licence type is
                // unchanged.
                licenses.RecalculateUpdates(ids);

                var updates = licenses.GetAllLicenseUpdates(true, false).Where(u => u.SoftwareLicenseID == open || u.SoftwareLicenseID == ignored).ToList();
                // The open licence again gets both kinds of update, sorted by name for a stable
                // comparison.
                Assert.Equal(new[] { "LicenseType", "UseRight" }, updates.Where(u => u.SoftwareLicenseID == open && !u.IsIgnored).Select(u => u.UpdateType).OrderBy(t => t));
                // The ignored licence's LicenseType update stays ignored, since its proposed value
                // did not change.
                Assert.Equal("LicenseType", updates.Single(u => u.SoftwareLicenseID == ignored && u.IsIgnored).UpdateType);
                // Its UseRight update comes back as a new open proposal of "8" next to the ignored
                // one.
                Assert.Equal("8", updates.Single(u => u.SoftwareLicenseID == ignored && !u.IsIgnored).ProposedValue);
            }
        }

        /// <summary>
        /// A library application with its template, licence model and the model's default use rights, stored directly.
        /// </summary>
        private class Library
        {
            /// <summary>
            /// Every entity of the library is saved through this one session, which the tests also
            /// use to change the use right and read licences.
            /// </summary>
            public GalveTix.Database.Xpo.XpoSession Session;
            public SoftwareTitle Title;
            public SoftwareTitleProduct Product;
            public SoftwareLicenseUseRight UseRight;
            /// <summary>
            /// The metric ID is also used as the TemplateUsageRightID.
            /// </summary>
            public int MetricID;

            public static Library Store(ILicensesService licenses, string publisher)
            {
                var library = new Library { Session = WebHost.Resolve<IComplianceDatabaseLayer>().GetXpoSession() };
                var vendor = new SoftwareTitlePublisher { PublisherName = publisher };
                library.Session.Save(vendor);
                library.Product = new SoftwareTitleProduct { ProductName = "Writer", SoftwareTitlePublisherID = vendor.SoftwareTitlePublisherID };
                library.Session.Save(library.Product);
                library.Title = new SoftwareTitle { FullName = publisher + " Writer", SoftwareTitleProductID = library.Product.SoftwareTitleProductID };
                library.Session.Save(library.Title);
                // The template application uses the title's ID as its own ID, and CreateLicense
                // passes that ID as both the selected title and the template.
                library.Session.Save(new TemplateApplication { TemplateApplicationID = library.Title.SoftwareTitleID, SoftwareTitleID = library.Title.SoftwareTitleID, Publisher = publisher });
                // Value throws if no metric ID comes back.
                library.MetricID = licenses.SoftwareLicenseMetricEnsureExists(publisher + " per device", 1).Value;
                // The usage right is for licence type 1; licences of other types get a LicenseType
                // update from it.
                library.Session.Save(new TemplateUsageRight { TemplateUsageRightID = library.MetricID, TemplateApplicationID = library.Title.SoftwareTitleID, LicenseTypeID = 1, Recommended = true, ProductUsageRights = "Per device" });
                library.UseRight = new SoftwareLicenseUseRight { SoftwareLicenseMetricID = library.MetricID, CoverOnPremise = true, NumberOfProcessorsPerOSE = 2 };
                library.Session.Save(library.UseRight);
                return library;
            }

            /// <summary>
            /// Creates a licence of the type from the template, as the creation wizard does.
            /// </summary>
            public int CreateLicense(ILicensesService licenses, int licenseTypeID, string purchaseIDs = null)
            {
                var model = new LicenseCreateFromTemplateModel
                {
                    SelectedSoftwareTitleID = Title.SoftwareTitleID,
                    TemplateApplicationID = Title.SoftwareTitleID,
                    LicenseType = new StringWithKey<int>(licenseTypeID),
                    SelectedPurchaseIDs = purchaseIDs
                };
                licenses.SetupCreateLicenseModel(model, null);
                // All filters are null, and Single throws unless exactly one licence model is
                // offered for the title.
                model.SelectedLicenseModelID = licenses.GetLicenseModel(Title.SoftwareTitleID, null, null, null, null, null, null, null).Single().LicenseModelID;
                return licenses.SaveNewLicense(model);
            }
        }
    }
}
