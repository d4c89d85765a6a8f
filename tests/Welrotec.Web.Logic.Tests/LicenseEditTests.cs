/*
 * Tests creating, loading, editing, deleting and renewing licences, plus the access rights each
 * licence privilege grants. Most tests open a request as admin with the three licence rights in
 * s_Rights. They seed titles, roles, purchases or licences, act through the licence service or the
 * edit persistence strategy, and then read results back with GetLicenseForEdit or direct session
 * queries. The Title helper saves a version and then a title that refers to it. The Purchase
 * helper saves an order, one order line and an entitlement transaction giving the licence that
 * line's full quantity. The renewal tests rely on those transactions to measure how quantities
 * move between licences.
 */
using System;
using System.Linq;
using GalveTix.Compliance.Database.API;
using GalveTix.Compliance.Logic.Core.API;
using GalveTix.Database.Xpo;
using Welrotec.Web.Data.ViewModels;
using Welrotec.Web.Logic.Example;
using Welrotec.Web.Logic.Persistence;
using Welrotec.Web.Logic.Services;
using Xunit;
using static Welrotec.Web.Logic.Tests.PurchaseTestData;

namespace Welrotec.Web.Logic.Tests
{
    public class LicenseEditTests
    {
        /// <summary>
        /// These are the three licence rights most requests open with; LicencesAreDeleted adds two
        /// purchase order rights to them.
        /// </summary>
        private static readonly string[] s_Rights = { "CMLicenses_create", "CMLicenses_modify", "CMLicenses_delete" };

        [Fact]
        public void AnEmptyLicenceIsLoadedForEachLicenceType()
        {
            using (WebHost.BeginRequest("admin", s_Rights))
            {
                var strategy = WebHost.Resolve<LicenseEditPersistenceStrategy>();
                // For each of these licence type codes, an empty model is expected to have ID 0,
                // that same type and to be editable.
                int[] types = { 1, 2, 3, 4, 5, 6, 7, 8, 12, 13, 16, 17, 22, 24, 25, 41 };

                foreach (int type in types)
                {
                    LicenseEditModel empty = strategy.LoadEmpty(type);
                    Assert.Equal(0, empty.SoftwareLicenseID);
                    Assert.Equal(type, empty.LicenseType);
                    Assert.False(empty.IsReadOnly);
                }
                // The service's GetEmptyLicenseForEdit is expected to keep the requested type in
                // the same way.
                Assert.Equal(5, WebHost.Resolve<ILogic>().Licenses.GetEmptyLicenseForEdit(5).LicenseType);
            }
        }

        [Fact]
        public void ALicenceIsCreatedWithItsApplicationsAllocationsExemptionsAndRights()
        {
            using (WebHost.BeginRequest("admin", s_Rights))
            {
                XpoSession session = WebHost.Resolve<IComplianceDatabaseLayer>().GetXpoSession();
                // All four titles share product 7001, with version weights 19, 16, 24 and 27. The
                // 2027 title is never attached and shows up only in the upgrade version range.
                SoftwareTitle office2019 = Title(session, 7001, "Create Office", "2019", 19);
                SoftwareTitle office2016 = Title(session, 7001, "Create Office", "2016", 16);
                SoftwareTitle office2024 = Title(session, 7001, "Create Office", "2024", 24);
                Title(session, 7001, "Create Office", "2027", 27);
                var pc1 = new ComplianceComputer { ComputerName = "CREATE-PC1" };
                var pc2 = new ComplianceComputer { ComputerName = "CREATE-PC2" };
                // The roles use fixed IDs 7001 and 7002, and the exemption entries below refer to
                // them.
                var role = new ComplianceComputerRole { ComplianceComputerRoleID = 7001, DefaultValue = "Test server" };
                var drRole = new ComplianceComputerRole { ComplianceComputerRoleID = 7002, DefaultValue = "DR server" };
                session.Save(pc1);
                session.Save(pc2);
                session.Save(role);
                session.Save(drRole);
                var strategy = WebHost.Resolve<LicenseEditPersistenceStrategy>();

                LicenseEditModel license = strategy.LoadEmpty(1);
                license.Name = "Create Office 2019";
                // Only the 2019 title is attached, with DowngradeRights set. The first query after
                // the save also expects the 2016 title, which has a lower weight, to be linked.
                license.Applications.Added.Add(new ApplicationListModel { SoftwareTitleID = office2019.SoftwareTitleID });
                license.UseRights.DowngradeRights = 1;
                license.ComputerConsumption.Consumption_Computers.Added.Add(new LicenseComputerConsumptionEditModel { TreeKey = pc1.ComplianceComputerID.ToString(), Assigned = true, NumberAllocated = 1 });
                license.ComputerConsumption.Consumption_Computers.Added.Add(new LicenseComputerConsumptionEditModel { TreeKey = pc2.ComplianceComputerID.ToString(), Assigned = true, NumberAllocated = 2 });
                // The custom limit is stored as 3 and the unlimited one as null, as the third
                // query checks.
                license.UseRights.ExemptionRoles.Add(new LicenseExemptionByDeviceRole { ComplianceComputerRoleID = role.ComplianceComputerRoleID, Selected = true, ExemptionLimitOptions = ExemptionLimitOption.Custom, ExemptionLimit = 3 });
                license.UseRights.ExemptionRoles.Add(new LicenseExemptionByDeviceRole { ComplianceComputerRoleID = drRole.ComplianceComputerRoleID, Selected = true, ExemptionLimitOptions = ExemptionLimitOption.Unlimited });
                strategy.Save(license);

                var licenses = WebHost.Resolve<ILogic>().Licenses;
                int id = license.SoftwareLicenseID;
                // This query has no OrderBy, so the expected order is the order the rows come back
                // in.
                Assert.Equal(new[] { office2019.SoftwareTitleID, office2016.SoftwareTitleID }, session.Query<SoftwareTitleLicense>().Where(t => t.SoftwareLicenseID == id).Select(t => t.SoftwareTitleID).ToArray());
                Assert.Equal(new[] { 1, 2 }, session.Query<SoftwareLicenseAllocation>().Where(a => a.SoftwareLicenseID == id).Select(a => a.NumberAllocated).ToArray());
                Assert.Equal(new int?[] { 3, null }, session.Query<SoftwareLicenseExemptionRole>().Where(r => r.SoftwareLicenseID == id).Select(r => r.ExemptionLimitNullable).ToArray());
                LicenseEditModel edited = licenses.GetLicenseForEdit(id);
                // The edit unselects the first role, changes the second to a custom limit of 2 and
                // adds an upgrade right to the 2024 version.
                edited.UseRights.ExemptionRoles.Single(r => r.ComplianceComputerRoleID == role.ComplianceComputerRoleID).Selected = false;
                LicenseExemptionByDeviceRole dr = edited.UseRights.ExemptionRoles.Single(r => r.ComplianceComputerRoleID == drRole.ComplianceComputerRoleID);
                dr.ExemptionLimitOptions = ExemptionLimitOption.Custom;
                dr.ExemptionLimit = 2;
                edited.UseRights.UpgradeRights = 1;
                edited.UseRights.UpgradeToVersion.Key = office2024.SoftwareTitleVersionIDNullable.Value;
                licenses.SaveLicense(edited);
                Assert.Equal(office2024.SoftwareTitleVersionIDNullable, licenses.GetLicenseForEdit(id).UseRights.UpgradeToVersion.Key);
                // The actual IDs are sorted, and the expected list matches only if IDs grow in
                // save order: 2019, then 2016, then 2024.
                Assert.Equal(new[] { office2019, office2016, office2024 }.Select(t => t.SoftwareTitleID), session.Query<SoftwareTitleLicense>().Where(t => t.SoftwareLicenseID == id).Select(t => t.SoftwareTitleID).OrderBy(t => t));
                // Single shows the unselected role's row was removed and only the second role
                // remains, now with limit 2.
                Assert.Equal(2, session.Query<SoftwareLicenseExemptionRole>().Single(r => r.SoftwareLicenseID == id).ExemptionLimitNullable);
                Assert.Equal(1, licenses.GetLicenseForEdit(id).UseRights.DowngradeRights);
                // The upgrade range holds the versions weighted above the licence's 19, which are
                // 24 and 27. The downgrade list for product 7001 holds only 2016, weighted 16.
                Assert.Equal(new[] { "2024", "2027" }, licenses.GetLicenseForEdit(id).UseRights.UpgradeToVersion.ValueRange.Select(v => v.Value));
                Assert.Equal(new[] { "2016" }, licenses.GetSoftwareLicenseProductByID(id, 7001, null).DowngradeToVersionList.ValueRange.Select(v => v.Value));

                var fromTemplate = new LicenseCreateFromTemplateModel { SelectedSoftwareTitleID = office2016.SoftwareTitleID };
                // SetupCreateLicenseModel fills the template model, including LicenseName, before
                // SaveNewLicense stores it and returns the new licence ID.
                licenses.SetupCreateLicenseModel(fromTemplate, null);
                int templateID = licenses.SaveNewLicense(fromTemplate);

                Assert.Equal(fromTemplate.LicenseName, licenses.GetLicenseForEdit(templateID).Name);
                Assert.Equal(office2016.SoftwareTitleID, session.Query<SoftwareTitleLicense>().Single(t => t.SoftwareLicenseID == templateID).SoftwareTitleID);
            }
        }

        [Fact]
        public void ALicenceIsLoadedChangedAndSavedWithItsHistory()
        {
            using (WebHost.BeginRequest("admin", s_Rights))
            {
                var licenses = WebHost.Resolve<ILogic>().Licenses;
                int id = NewLicense("History licence");
                // A second licence exists so the history checks must return only the first
                // licence's entries.
                NewLicense("Other history licence");

                LicenseEditModel loaded = licenses.GetLicenseForEdit(id);
                loaded.Notes = "Bought in bulk";
                loaded.SerialNumber = "SN-42";
                loaded.Version = "2021";
                licenses.SaveLicense(loaded);

                LicenseEditModel saved = licenses.GetLicenseForEdit(id);
                Assert.Equal("Bought in bulk", saved.Notes);
                Assert.Equal("SN-42", saved.SerialNumber);
                // One Created entry is followed by one Updated entry for each of the three changed
                // properties.
                Assert.Equal(new[] { "Created", "Updated", "Updated", "Updated" }, licenses.GetHistory(id).Select(h => h.Action));
                Assert.Contains(licenses.GetHistory(id), h => h.PropertyName == "SerialNumber" && h.NewValue == "SN-42" && h.OperatorLogin == "admin");

                LicenseEditModel retyped = licenses.GetLicenseForEdit(id);
                // Only the type changes here; the assertion checks that name, notes, serial number
                // and version survive the retype.
                retyped.LicenseType = 4;
                licenses.SaveLicense(retyped);
                saved = licenses.GetLicenseForEdit(id);
                Assert.Equal(new object[] { 4, "History licence", "Bought in bulk", "SN-42", "2021" }, new object[] { saved.LicenseType, saved.Name, saved.Notes, saved.SerialNumber, saved.Version });
            }
        }

        [Fact]
        public void LicencesAreDeleted()
        {
            using (WebHost.BeginRequest("admin", s_Rights.Concat(new[] { "CMPurchaseOrders_create", "CMPurchaseOrders_modify" }).ToArray()))
            {
                var licenses = WebHost.Resolve<ILogic>().Licenses;
                var purchases = WebHost.Resolve<ILogic>().Purchases;
                int first = NewLicense("Delete me 1");
                int second = NewLicense("Delete me 2");
                int kept = NewLicense("Keep me");
                // Only the first licence gets the purchase line, with an entitlement of 3.
                PurchaseEditModel purchase = purchases.GetPurchaseForEdit(NewPurchase("PO-DELETE", "Deleted licence's purchase", 3).PurchaseOrderDetailID);
                purchase.Licenses.Added.Add(new PurchaseLicenseEditModel { LicenseID = first, Entitlement = 3 });
                purchases.SavePurchase(purchase);

                // DeleteLicenses is expected to return the number of licences it removed, here 2.
                Assert.Equal(2, licenses.DeleteLicenses(new[] { first, second }));

                XpoSession session = WebHost.Resolve<IComplianceDatabaseLayer>().GetXpoSession();
                Assert.Null(session.GetObjectByKey<SoftwareLicense>(first));
                Assert.Null(session.GetObjectByKey<SoftwareLicense>(second));
                // Deleting the first licence also removes its entitlement transactions and drops
                // its purchase from the processed list, while the kept licence is untouched.
                Assert.DoesNotContain(session.Query<EntitlementTransaction>(), t => t.SoftwareLicenseID == first);
                Assert.DoesNotContain(purchases.GetProcessedPurchases(), p => p.PurchaseOrderDetailID == purchase.PurchaseOrderDetailID);
                Assert.Equal("Keep me", licenses.GetLicenseForEdit(kept).Name);
            }
        }

        [Fact]
        public void ExpiringMaintenanceIsRenewedOnANewLicence()
        {
            using (WebHost.BeginRequest("admin", s_Rights))
            {
                var licenses = WebHost.Resolve<ILogic>().Licenses;
                XpoSession session = WebHost.Resolve<IComplianceDatabaseLayer>().GetXpoSession();
                int id = NewLicense("Renewal licence");
                // This licence shares the name, and the recommendation check expects it first.
                int sameName = NewLicense("Renewal licence");
                DateTime start = DateTime.Today.AddYears(-1);
                // The software line of 10 never expires, while the maintenance line of 10 expires
                // in 10 days.
                int software = Purchase(session, id, 0, start, null, 10, false);
                int maintenance = Purchase(session, id, (int)KBSoftwarePurchaseOrderType.SpecialClassicCAL, start, DateTime.Today.AddDays(10), 10, true);

                LicensePartialRenewalModel renewal = licenses.GetLicenseForRenewal(id, new[] { maintenance });
                Assert.Equal(10, renewal.ExpiringMaintenanceCount);
                // Before any change, the software line's transfer quantity matches the 10 expiring
                // units.
                Assert.Equal(10, renewal.Purchases.Single(p => p.PurchaseOrderDetailID == software).TransferQuantity);

                // Lowering the maintenance transfer to 4 and recalculating brings the software
                // line down to 4 as well.
                renewal.Purchases.Single(p => p.PurchaseOrderDetailID == maintenance).TransferQuantity = 4;
                licenses.RecalculateTransferQuantities(renewal);
                Assert.Equal(4, renewal.Purchases.Single(p => p.PurchaseOrderDetailID == software).TransferQuantity);
                Assert.Equal(sameName, licenses.GetLicenseRecommendationsToMoveMaintenance(id, new[] { maintenance }).First().SoftwareLicenseID);

                renewal.TransferToNewLicenseName = "Renewal licence (renewed)";
                // On success the renewal creates a licence with the given name and exposes its ID
                // as TransferToLicenseId.
                Assert.True(licenses.ProcessLicensePartialRenewal(renewal));

                Assert.Equal("Renewal licence (renewed)", licenses.GetLicenseForEdit(renewal.TransferToLicenseId).Name);
                // Each line of 10 is split: 6 stay with the old licence and 4 move to the new one.
                Assert.Equal(new[] { 6, 6 }, session.Query<EntitlementTransaction>().Where(t => t.SoftwareLicenseID == id).Select(t => t.Quantity).ToArray());
                Assert.Equal(new[] { 4, 4 }, session.Query<EntitlementTransaction>().Where(t => t.SoftwareLicenseID == renewal.TransferToLicenseId).Select(t => t.Quantity).ToArray());
                Assert.Equal(new[] { 4, 4 }, WebHost.Resolve<ILogic>().Purchases.GetProcessedPurchases().Where(p => p.SoftwareLicenseID == renewal.TransferToLicenseId).Select(p => p.Quantity));
            }
        }

        [Fact]
        public void EachPrivilegeGrantsTheLicenceFeaturesUpToItsLevel()
        {
            // ReadOnly grants three rights and WritePublic grants seven, in the order shown; for
            // Private only the count of 12 is checked.
            Assert.Equal(new[] { "CMLicenses_list", "CMLicenses_read", "CMGroupAlloc_list" }, Granted(PrivilegeType.ReadOnly));
            Assert.Equal(new[] { "CMLicenses_list", "CMLicenses_read", "CMLicenses_modify", "CMLicenses_create", "CMLicenseUpgrade_execute", "CMGroupAlloc_list", "CMLicenseAlloc_modify" }, Granted(PrivilegeType.WritePublic));
            Assert.Equal(12, Granted(PrivilegeType.Private).Length);
        }

        [Fact]
        public void AnUpdateKeepsOthersChangesToPropertiesItLeftAlone()
        {
            using (WebHost.BeginRequest("admin", s_Rights))
            {
                var licenses = WebHost.Resolve<ILogic>().Licenses;
                int id = NewLicense("Merge licence");
                // Both copies are loaded before either is saved. Each then changes a different
                // property.
                LicenseEditModel mine = licenses.GetLicenseForEdit(id);
                LicenseEditModel theirs = licenses.GetLicenseForEdit(id);

                theirs.SerialNumber = "THEIRS-1";
                licenses.SaveLicense(theirs);
                mine.Notes = "Mine";
                // Both changes survive because each save keeps the other's untouched property.
                // EachCheckOnSaveRefusesItsBadInput shows that when both copies change Notes, the
                // second save throws.
                licenses.SaveLicense(mine);

                LicenseEditModel saved = licenses.GetLicenseForEdit(id);
                Assert.Equal("Mine", saved.Notes);
                Assert.Equal("THEIRS-1", saved.SerialNumber);
            }
        }

        [Fact]
        public void AMultiEditChangesOnlyWhatItChanged()
        {
            using (WebHost.BeginRequest("admin", s_Rights))
            {
                var licenses = WebHost.Resolve<ILogic>().Licenses;
                int[] ids = { NewLicense("Multi 1"), NewLicense("Multi 2") };
                foreach (int id in ids)
                {
                    LicenseEditModel single = licenses.GetLicenseForEdit(id);
                    single.SerialNumber = "SN-" + id;
                    // Computing the day as id % 28 + 1 keeps it within 1 to 28, a valid January
                    // day; for example, ID 30 gives 3 January.
                    single.ExpiryDate = new DateTime(2030, 1, id % 28 + 1);
                    // OnPremises is true only for the second licence, so the multi-edit must keep
                    // the values differing.
                    single.UseRights.HostedLocationOptions.OnPremises = id == ids[1];
                    licenses.SaveLicense(single);
                }

                // One model stands for both licences, and only Notes is changed on it.
                LicenseEditModel both = licenses.GetLicensesForEdit(ids);
                both.Notes = "Both";
                licenses.SaveLicense(both);

                // Each licence keeps its own name, serial number, expiry date and on-premises
                // flag, and gains the shared notes.
                Assert.Equal(new[] { "Multi 1 SN-" + ids[0] + " Both", "Multi 2 SN-" + ids[1] + " Both" }, ids.Select(id => licenses.GetLicenseForEdit(id)).Select(l => l.Name + " " + l.SerialNumber + " " + l.Notes));
                Assert.Equal(ids.Select(id => (DateTime?)new DateTime(2030, 1, id % 28 + 1)), ids.Select(id => licenses.GetLicenseForEdit(id).ExpiryDate));
                Assert.Equal(new[] { false, true }, ids.Select(id => licenses.GetLicenseForEdit(id).UseRights.HostedLocationOptions.OnPremises));
            }
        }

        [Fact]
        public void EachCheckOnSaveRefusesItsBadInput()
        {
            // The ID is declared outside the first request so the second request can load the same
            // licence.
            int id;
            using (WebHost.BeginRequest("admin", s_Rights))
            {
                var licenses = WebHost.Resolve<ILogic>().Licenses;
                id = NewLicense("Checked licence");
                LicenseEditModel mine = licenses.GetLicenseForEdit(id);
                LicenseEditModel theirs = licenses.GetLicenseForEdit(id);
                theirs.Notes = "Theirs";
                licenses.SaveLicense(theirs);
                mine.Notes = "Mine";

                // Both copies change Notes, so saving the stale copy throws with this exact
                // message.
                Assert.Equal("Handling of concurrency conflicts is not supported.", Assert.Throws<NotSupportedException>(() => licenses.SaveLicense(mine)).Message);
            }
            // This request has admin but no licence rights, so the loaded model cannot be saved
            // and the save throws UnauthorizedAccessException.
            using (WebHost.BeginRequest("admin"))
            {
                var strategy = WebHost.Resolve<LicenseEditPersistenceStrategy>();
                LicenseEditModel readOnly = strategy.Load(id);
                readOnly.Notes = "Not mine to change";

                Assert.Equal("You do not have the rights to change this item.", Assert.Throws<UnauthorizedAccessException>(() => strategy.Save(readOnly)).Message);
            }
        }

        [Fact]
        public void PartialRenewalSplitsTheQuantitiesBetweenTheOldAndTheNewLicence()
        {
            using (WebHost.BeginRequest("admin", s_Rights))
            {
                var licenses = WebHost.Resolve<ILogic>().Licenses;
                XpoSession session = WebHost.Resolve<IComplianceDatabaseLayer>().GetXpoSession();
                int id = NewLicense("Split licence");
                DateTime start = DateTime.Today.AddYears(-1);
                // The lines are: software 3 and 8 with no expiry, maintenance 9 expiring in 5
                // days, and a 2-unit maintenance-only line starting after that expiry.
                int small = Purchase(session, id, 0, start, null, 3, false);
                int large = Purchase(session, id, 0, start, null, 8, false);
                int maintenance = Purchase(session, id, (int)KBSoftwarePurchaseOrderType.SpecialClassicCAL, start, DateTime.Today.AddDays(5), 9, true);
                Purchase(session, id, (int)KBSoftwarePurchaseOrderType.MaintenanceOnly, DateTime.Today.AddDays(6), DateTime.Today.AddYears(1), 2, true);

                LicensePartialRenewalModel renewal = licenses.GetLicenseForRenewal(id, new[] { maintenance });
                renewal.TransferToNewLicenseName = "Split licence (renewed)";
                licenses.ProcessLicensePartialRenewal(renewal);

                // Sums the entitlement quantity a licence holds on one purchase line.
                Func<int, int, int> held = (license, detail) => session.Query<EntitlementTransaction>().Where(t => t.SoftwareLicenseID == license && t.PurchaseOrderDetailID == detail).Sum(t => t.Quantity);
                Assert.Equal(9, renewal.ExpiringMaintenanceCount);
                // Of the 9 maintenance units, 2 stay and 7 move. The 7 software units moved all
                // come from the 8-unit line, leaving 1 there and the 3-unit line whole.
                Assert.Equal(new[] { 3, 1, 2 }, new[] { small, large, maintenance }.Select(d => held(id, d)));
                Assert.Equal(new[] { 0, 7, 7 }, new[] { small, large, maintenance }.Select(d => held(renewal.TransferToLicenseId, d)));
            }
        }

        private static SoftwareTitle Title(XpoSession session, int productID, string name, string version, int weight)
        {
            // The version is saved first so its generated ID exists when the title refers to it.
            var titleVersion = new SoftwareTitleVersion { SoftwareTitleProductID = productID, VersionName = version, VersionWeight = weight };
            session.Save(titleVersion);
            var title = new SoftwareTitle { FullName = name + " " + version, SoftwareTitleProductID = productID, SoftwareTitleVersionIDNullable = titleVersion.SoftwareTitleVersionID };
            session.Save(title);
            return title;
        }

        /// <summary>
        /// A purchase order line whose entitlements the licence holds.
        /// </summary>
        private static int Purchase(XpoSession session, int licenseID, int type, DateTime effective, DateTime? expiry, int quantity, bool maintained)
        {
            // The order number is built from licence ID, type and quantity.
            var order = new PurchaseOrder { PurchaseOrderNo = "PO-" + licenseID + "-" + type + "-" + quantity };
            session.Save(order);
            var detail = new PurchaseOrderDetail
            {
                PurchaseOrderID = order.PurchaseOrderID,
                PurchaseOrderDetailTypeID = type,
                Quantity = quantity,
                MaintenanceOrServiceAgreement = maintained,
                EffectiveDateNullable = effective,
                ExpiryDateNullable = expiry
            };
            session.Save(detail);
            // This transaction gives the licence the line's full quantity, which the renewal tests
            // later split.
            session.Save(new EntitlementTransaction { SoftwareLicenseID = licenseID, PurchaseOrderDetailID = detail.PurchaseOrderDetailID, Quantity = quantity });
            return detail.PurchaseOrderDetailID;
        }

        private static string[] Granted(PrivilegeType privilege)
        {
            // Passes the privilege and the access rights LicenseAccessRight returns for it to the
            // shared test helper, and returns the right names it reports as granted.
            return AccessRightTestData.Granted(new LicenseAccessRight().GetAccessRight(privilege), privilege);
        }
    }
}
