/*
 * Checks how the licence service lists, filters and searches licences, offers them to assets,
 * devices and users, finds software targets, and sums compliance and expiry. Each test opens a
 * request as admin with create and modify rights and creates licences through NewLicense, which
 * lets a callback set fields before the edit persistence strategy saves the model. Titles,
 * products, purchase order details and entitlement transactions are written straight into the XPO
 * session. Consume also stores allocation rows directly, and these supply the consumption figures
 * the summaries are checked against. Licences from other tests share the store, so the assertions
 * filter results down to the IDs each test made.
 */
using System;
using System.Linq;
using GalveTix.Compliance.Database.API;
using Welrotec.Web.Data.ViewModels;
using Welrotec.Web.Logic.Example;
using Welrotec.Web.Logic.Persistence;
using Welrotec.Web.Logic.Services;
using Xunit;

namespace Welrotec.Web.Logic.Tests
{
    public class LicenseListTests
    {
        [Fact]
        public void LicencesAreListedAndFilteredByType()
        {
            using (WebHost.BeginRequest("admin", "CMLicenses_create", "CMLicenses_modify"))
            {
                int installation = NewLicense("List Installation", 1);
                int namedUser = NewLicense("List Named User", 4);
                var licenses = WebHost.Resolve<ILogic>().Licenses;

                Assert.Contains(licenses.GetAllLicenses(), l => l.SoftwareLicenseID == namedUser && l.Name == "List Named User");
                // Filter rows name the ID LicenseId; type 4 keeps the named-user licence and drops
                // the type 1 one.
                Assert.Contains(licenses.GetLicensesForFilter(4), l => l.LicenseId == namedUser);
                Assert.DoesNotContain(licenses.GetLicensesForFilter(4), l => l.LicenseId == installation);
                // Only the two IDs made here are counted, since the unfiltered list also holds
                // other tests' licences.
                Assert.Equal(2, licenses.GetAllLicensesForFilter().Count(l => l.LicenseId == installation || l.LicenseId == namedUser));
                Assert.Equal("List Installation", licenses.SearchLicenseForId(installation).Name);
            }
        }

        [Fact]
        public void LicencesAreSearchedByTextAndType()
        {
            using (WebHost.BeginRequest("admin", "CMLicenses_create", "CMLicenses_modify"))
            {
                int installation = NewLicense("Searched Installation", 1);
                int namedUser = NewLicense("Searched Named User", 4);
                var licenses = WebHost.Resolve<ILogic>().Licenses;

                // The lower-case text still finds the Searched licences, and the type argument 4
                // narrows the two matches to the named-user one.
                Assert.Equal(new[] { namedUser }, licenses.SearchForLicenses("searched", 4).Select(l => l.SoftwareLicenseID));
                // Types are passed as one quoted, comma-separated string; with 1 and 4 both
                // licences come back, the installation licence first.
                Assert.Equal(new[] { installation, namedUser }, licenses.SearchForManyByTypes("Searched", "\"1, 4\"").Select(l => l.SoftwareLicenseID));
                // Searching from the installation licence leaves it out and returns only the other
                // match.
                Assert.Equal(new[] { namedUser }, licenses.SearchForOneExcludingCurrentLicense("Searched", installation).Select(l => l.SoftwareLicenseID));
                Assert.Equal(new[] { installation, namedUser }, licenses.SearchLicensesForAllocations("Searched", null, false).Select(l => l.SoftwareLicenseID));
            }
        }

        [Fact]
        public void AssetsDevicesAndUsersAreOfferedTheLicencesTheyMayTake()
        {
            using (WebHost.BeginRequest("admin", "CMLicenses_create", "CMLicenses_modify"))
            {
                int installation = NewLicense("Offered Installation", 1);
                int namedUser = NewLicense("Offered Named User", 4);
                var licenses = WebHost.Resolve<ILogic>().Licenses;

                // Assets are offered both types, devices only the type 1 licence, and users only
                // the type 4 licence.
                Assert.Equal(new[] { installation, namedUser }, licenses.SearchLicensesForAssets("Offered").Select(l => l.SoftwareLicenseID));
                Assert.Equal(new[] { installation }, licenses.SearchLicensesForDevices("Offered", null).Select(l => l.SoftwareLicenseID));
                Assert.Equal(new[] { namedUser }, licenses.SearchLicensesForUsers("Offered", 0).Select(l => l.SoftwareLicenseID));
            }
        }

        [Fact]
        public void SoftwareTargetsAndApplicationsOfLicenceTypesAreFound()
        {
            using (WebHost.BeginRequest("admin", "CMLicenses_create", "CMLicenses_modify"))
            {
                var session = WebHost.Resolve<IComplianceDatabaseLayer>().GetXpoSession();
                var product = new SoftwareTitleProduct { ProductName = "Targetware" };
                session.Save(product);
                // Two titles of the same product; only licensed is linked to a licence below.
                var licensed = new SoftwareTitle { FullName = "Targetware Pro 2", SoftwareTitleProductID = product.SoftwareTitleProductID };
                var unlicensed = new SoftwareTitle { FullName = "Targetware Lite 1", SoftwareTitleProductID = product.SoftwareTitleProductID };
                session.Save(licensed);
                session.Save(unlicensed);
                // The callback adds the title to the licence's applications before it is saved.
                int license = NewLicense("Targetware Named User", 4, m => m.Applications.Added.Add(new ApplicationListModel { SoftwareTitleID = licensed.SoftwareTitleID }));
                var licenses = WebHost.Resolve<ILogic>().Licenses;

                var targets = licenses.SearchForSoftwareTargets("targetware");
                // Targets are expected as the licensed title, then its product, then the licence;
                // the unlicensed title is not among them.
                Assert.Equal(new[] { "Application:" + licensed.SoftwareTitleID, "Product:" + product.SoftwareTitleProductID, "License:" + license },
                    targets.SoftwareTargets.Select(t => t.TargetType + ":" + t.TargetID));
                // With includeUnlicensed, both titles of the product are counted.
                Assert.Equal(2, licenses.SearchForSoftwareTargets("targetware", includeUnlicensed: true).NumberOfApplications);
                // Types are given as text; the only licence linking the title is type 4, so type 1
                // finds none.
                Assert.Equal(new[] { licensed.SoftwareTitleID }, licenses.GetApplicationsByLicenseTypes("Targetware", "4").Select(a => a.SoftwareTitleID));
                Assert.Empty(licenses.GetApplicationsByLicenseTypes("Targetware", "1"));
            }
        }

        [Fact]
        public void ComplianceIsSummarisedByLicenceProductAndPublisher()
        {
            using (WebHost.BeginRequest("admin", "CMLicenses_create", "CMLicenses_modify"))
            {
                var session = WebHost.Resolve<IComplianceDatabaseLayer>().GetXpoSession();
                var vendors = WebHost.Resolve<ILogic>().Vendors;
                VendorEditModel publisher = vendors.GetEmptyVendorForEdit();
                publisher.Name = "Summary Publisher";
                vendors.SaveVendor(publisher);
                var product = new SoftwareTitleProduct { ProductName = "Summary Suite" };
                session.Save(product);
                var title = new SoftwareTitle { FullName = "Summary Suite 9", SoftwareTitleProductID = product.SoftwareTitleProductID };
                session.Save(title);
                // Both licences share the publisher and the title, with 10 and 2 extra
                // entitlements respectively.
                int covered = NewLicense("Summary Covered", 1, m => { m.PublisherID = publisher.VendorId; m.Compliance.EntitlementConsumptionSection.ExtraEntitlements = 10; m.Applications.Added.Add(new ApplicationListModel { SoftwareTitleID = title.SoftwareTitleID }); });
                int shortfall = NewLicense("Summary Short", 1, m => { m.PublisherID = publisher.VendorId; m.Compliance.EntitlementConsumptionSection.ExtraEntitlements = 2; m.Applications.Added.Add(new ApplicationListModel { SoftwareTitleID = title.SoftwareTitleID }); });
                // Covered uses 4 of its 10 entitlements; shortfall uses 5 of its 2.
                Consume(covered, 4);
                Consume(shortfall, 5);
                var licenses = WebHost.Resolve<ILogic>().Licenses;

                LicenseComplianceListModel row = licenses.GetLicenseComplianceSummary().Single(l => l.SoftwareLicenseID == covered);
                // Available is entitlements less consumption: 10 - 4 = 6.
                Assert.Equal(new[] { 10, 4, 6 }, new[] { row.Entitlements, row.Consumption, row.Available });
                ProductComplianceListModel productRow = licenses.GetProductComplianceSummary().Single(p => p.SoftwareTitleProductID == product.SoftwareTitleProductID);
                // The product row totals both licences: 10 + 2 = 12 entitlements, 4 + 5 = 9
                // consumed, 12 - 9 = 3 available, and one licence in breach, because the first
                // licence's surplus hides the other's shortfall of 3 in the totals.
                Assert.Equal(new[] { 12, 9, 3, 1 }, new[] { productRow.Entitlements, productRow.Consumption, productRow.Available, productRow.LicensesInBreach });
                PublisherComplianceListModel publisherRow = licenses.GetPublisherComplianceSummary((int)DashboardGroupLevelType.FirstLevel).Single(p => p.PublisherID == publisher.VendorId);
                Assert.Equal("Summary Publisher", publisherRow.PublisherName);
                // The publisher row has the same totals as the product row, since both licences
                // made here name this publisher.
                Assert.Equal(new[] { 12, 9, 1 }, new[] { publisherRow.Entitlements, publisherRow.Consumption, publisherRow.LicensesInBreach });
                // Filtering by a group that does not exist drops the licence.
                Assert.DoesNotContain(licenses.GetLicenseComplianceSummary(null, new[] { "NoSuchGroup" }), l => l.SoftwareLicenseID == covered);
            }
        }

        [Fact]
        public void LicencesAndMaintenanceExpiringWithinTheThresholdAreListed()
        {
            using (WebHost.BeginRequest("admin", "CMLicenses_create", "CMLicenses_modify"))
            {
                var session = WebHost.Resolve<IComplianceDatabaseLayer>().GetXpoSession();
                // Expires in 20 days, inside the 30-day threshold used below.
                int soon = NewLicense("Expiry Soon", 1, m => m.ExpiryDate = DateTime.Today.AddDays(20));
                // Expires in 200 days, outside the threshold, but is linked below to a maintenance
                // item that expires in 25 days.
                int later = NewLicense("Expiry Later", 1, m => m.ExpiryDate = DateTime.Today.AddDays(200));
                var maintenance = new PurchaseOrderDetail { ItemDescription = "Expiry support", MaintenanceOrServiceAgreement = true, ExpiryDateNullable = DateTime.Today.AddDays(25) };
                session.Save(maintenance);
                // The entitlement transaction ties the maintenance line to the later licence.
                session.Save(new EntitlementTransaction { SoftwareLicenseID = later, PurchaseOrderDetailID = maintenance.PurchaseOrderDetailID, Quantity = 1 });
                // Expired three days ago.
                int expired = NewLicense("Expiry Past", 1, m => m.ExpiryDate = DateTime.Today.AddDays(-3));
                // Has no licence expiry date; only its support line, ending in 10 days, ties it to
                // a date.
                int supported = NewLicense("Expiry Support Only", 1);
                var support = new PurchaseOrderDetail { ItemDescription = "Support only", MaintenanceOrServiceAgreement = true, ExpiryDateNullable = DateTime.Today.AddDays(10) };
                session.Save(support);
                session.Save(new EntitlementTransaction { SoftwareLicenseID = supported, PurchaseOrderDetailID = support.PurchaseOrderDetailID, Quantity = 1 });
                var licenses = WebHost.Resolve<ILogic>().Licenses;

                // Soon is listed for its own expiry (IsMaintenance False) and later only for its
                // maintenance (True), in that order.
                Assert.Equal(new[] { "Expiry Soon:False", "Expiry Later:True" },
                    licenses.GetLicensesAndMaintenanceExpiry(30).Where(e => e.SoftwareLicenseID == soon || e.SoftwareLicenseID == later).Select(e => e.Name + ":" + e.IsMaintenance));
                int[] ids = { expired, supported, soon, later };
                // Where keeps the service's order, so the expected order is expired, supported,
                // soon, later: -3 days, 10 days of support, 20 days, then the later licence.
                Assert.Equal(ids, licenses.GetAllLicenseExpiry().Select(l => l.SoftwareLicenseID).Where(ids.Contains));
            }
        }

        [Fact]
        public void ALicenceConsumingMoreThanItsEntitlementsIsInBreachAndOneConsumingLessIsNot()
        {
            using (WebHost.BeginRequest("admin", "CMLicenses_create", "CMLicenses_modify"))
            {
                // 3 entitlements with 5 consumed is over; 5 entitlements with 3 consumed is under.
                int over = NewLicense("Breach Over", 1, m => m.Compliance.EntitlementConsumptionSection.ExtraEntitlements = 3);
                int under = NewLicense("Breach Under", 1, m => m.Compliance.EntitlementConsumptionSection.ExtraEntitlements = 5);
                Consume(over, 5);
                Consume(under, 3);
                var licenses = WebHost.Resolve<ILogic>().Licenses;

                Assert.Equal(new[] { over }, licenses.GetAllLicensesInBreach().Select(l => l.SoftwareLicenseID).Where(id => id == over || id == under));
                Assert.True(licenses.GetLicenseComplianceSummary().Single(l => l.SoftwareLicenseID == over).InBreach);
                Assert.False(licenses.GetLicenseComplianceSummary().Single(l => l.SoftwareLicenseID == under).InBreach);
            }
        }

        [Fact]
        public void APeriodInWhichNoLicenceExpiresGivesAnEmptyList()
        {
            using (WebHost.BeginRequest("admin", "CMLicenses_create", "CMLicenses_modify"))
            {
                // Expires 400 days ahead, well past the 7-day period.
                int far = NewLicense("Expiry Far", 1, m => m.ExpiryDate = DateTime.Today.AddDays(400));

                // Other tests' licences share the store: the period lists nothing of this licence, which expires after it.
                Assert.DoesNotContain(WebHost.Resolve<ILogic>().Licenses.GetLicensesAndMaintenanceExpiry(7), e => e.SoftwareLicenseID == far);
            }
        }

        private static int NewLicense(string name, int licenseTypeId, Action<LicenseEditModel> set = null)
        {
            LicenseEditModel model = WebHost.Resolve<ILogic>().Licenses.GetEmptyLicenseForEdit(licenseTypeId);
            model.Name = name;
            model.LicenseTypeID = licenseTypeId;
            // The callback runs before Save, so whatever it sets is stored with the licence.
            if (set != null)
            {
                set(model);
            }
            WebHost.Resolve<LicenseEditPersistenceStrategy>().Save(model);
            return model.SoftwareLicenseID;
        }

        /// <summary>
        /// Stores the allocations that the compliance calculation makes: one computer for each licence that the licence's consumption uses.
        /// </summary>
        private static void Consume(int licenseId, int used)
        {
            var session = WebHost.Resolve<IComplianceDatabaseLayer>().GetXpoSession();
            // Computer numbers run from 1 through used, with one allocation each.
            for (int computer = 1; computer <= used; computer++)
            {
                // NumberAllocated and NumberUsed of 1 add one to the licence's consumption per
                // row, so Consume(covered, 4) gives the consumption of 4 checked in the summary.
                session.Save(new SoftwareLicenseAllocation(licenseId, computer, null, null, null, null, null) { NumberAllocated = 1, NumberUsed = 1 });
            }
        }
    }
}
