/*
 * Tests the licence service's consumption queries for devices, users, Oracle instances and PVU
 * breakdowns. Each test opens a request with licence create and modify rights, seeds computers,
 * users or instances through the XPO session, and creates licences with NewLicense. It then adds
 * allocations and saves them through SaveLicense, and checks what the consumption and analysis
 * queries return. Several queries take an optional set of pending list changes. The tests compare
 * results with and without those changes to show that unsaved additions, removals and updates are
 * applied over the saved allocations without being stored.
 */
using System.Linq;
using GalveTix.Compliance.Database.API;
using GalveTix.Database.Xpo;
using Welrotec.Web.Core.Models;
using Welrotec.Web.Data.ViewModels;
using Welrotec.Web.Logic.Example;
using Welrotec.Web.Logic.Helpers;
using Welrotec.Web.Logic.Persistence;
using Welrotec.Web.Logic.Services;
using Welrotec.Web.Logic.Services.Licenses;
using Xunit;

namespace Welrotec.Web.Logic.Tests
{
    /// <summary>
    /// Every test works inside its own request, and the Computers and Users helpers return IDs in
    /// the order the names are passed. The tests index those arrays by position, so the order
    /// matters.
    /// </summary>
    public class LicenseConsumptionTests
    {
        [Fact]
        public void DevicesConsumeTheLicenceAllocatedToThemWithTheUnsavedChangesApplied()
        {
            // All resolving, saving and querying below happens inside this request, opened for
            // admin with the two licence rights, and the request ends with the using block.
            using (WebHost.BeginRequest("admin", "CMLicenses_create", "CMLicenses_modify"))
            {
                var licenses = WebHost.Resolve<ILogic>().Licenses;
                // computers[0], [1] and [2] are the IDs of DEV-A, DEV-B and DEV-C, in that order.
                int[] computers = Computers("DEV-A", "DEV-B", "DEV-C");
                LicenseEditModel license = NewLicense(licenses, 1, "Device Consumption Licence");
                // DEV-A gets no NumberAllocated, and the first assertion still expects it to
                // consume 1. DEV-B is allocated 2.
                license.ComputerConsumption.Consumption_Computers.Added.Add(new LicenseComputerConsumptionEditModel { TreeKey = computers[0].ToString(), Assigned = true });
                license.ComputerConsumption.Consumption_Computers.Added.Add(new LicenseComputerConsumptionEditModel { TreeKey = computers[1].ToString(), Assigned = true, NumberAllocated = 2 });
                licenses.SaveLicense(license);
                LicenseEditModel cal = NewLicense(licenses, 12, "Device CAL Licence");
                cal.CALConsumptionDevice.Consumption_Device.Added.Add(new LicenseCALDeviceConsumptionEditModel { ComplianceComputerID = computers[0], Assigned = true });
                // This allocation names the third computer by a UniqueID string built from a
                // literal prefix and its ID, not by ComplianceComputerID. The last assertion
                // expects both allocations to come back in that string form.
                cal.CALConsumptionDevice.Consumption_Device.Added.Add(new LicenseCALDeviceConsumptionEditModel { UniqueID = "AC0-CC" + computers[2], Assigned = true, NumberAllocated = 3 });
                licenses.SaveLicense(cal);

                // These pending changes are keyed by tree key string and are never saved. They add
                // DEV-C with 5 and remove DEV-A.
                var pending = new ListChanges<string, LicenseComputerConsumptionEditModel>();
                pending.Added.Add(new LicenseComputerConsumptionEditModel { TreeKey = computers[2].ToString(), Assigned = true, NumberAllocated = 5 });
                pending.Removed.Add(new LicenseComputerConsumptionEditModel { TreeKey = computers[0].ToString() });

                // Passing null gives only the saved allocations: DEV-A consumes its default 1 and
                // DEV-B its 2.
                Assert.Equal(new[] { "DEV-A:1", "DEV-B:2" }, licenses.GetComputerConsumption(license.SoftwareLicenseID, null).Select(c => c.ComputerName + ":" + c.Consumed));
                // The pending set is applied over the saved rows: DEV-A is removed, DEV-B keeps 2
                // and DEV-C is added with 5.
                Assert.Equal(new[] { "DEV-B:2", "DEV-C:5" }, licenses.GetPVUComputerConsumption(license.SoftwareLicenseID, pending).Select(c => c.ComputerName + ":" + c.Consumed));
                // The allocation with no NumberAllocated consumes 1 and the one allocated 3
                // consumes 3. Both are reported under the prefixed UniqueID.
                Assert.Equal(new[] { "AC0-CC" + computers[0] + ":1", "AC0-CC" + computers[2] + ":3" }, licenses.GetCALDeviceConsumption(cal.SoftwareLicenseID, null).Select(c => c.UniqueID + ":" + c.Consumed));
            }
        }

        [Fact]
        public void UsersConsumeTheLicenceAllocatedToThemWithTheUnsavedChangesApplied()
        {
            using (WebHost.BeginRequest("admin", "CMLicenses_create", "CMLicenses_modify"))
            {
                var licenses = WebHost.Resolve<ILogic>().Licenses;
                int[] users = Users("ann", "bob", "cat");
                LicenseEditModel license = NewLicense(licenses, 4, "Named User Consumption Licence");
                // ann and bob are both assigned to the licence, so both are saved as consumers.
                license.UserConsumption.Consumption_Users.Added.Add(new LicenseUserConsumptionEditModel { ComplianceUserID = users[0], Assigned = true });
                license.UserConsumption.Consumption_Users.Added.Add(new LicenseUserConsumptionEditModel { ComplianceUserID = users[1], Assigned = true });
                licenses.SaveLicense(license);
                LicenseEditModel cal = NewLicense(licenses, 13, "User CAL Licence");
                // bob is given to this second licence by prefixed UniqueID, and cat by ID with 2
                // allocated.
                cal.CALConsumptionUser.Consumption_Users.Added.Add(new LicenseCALUserConsumptionEditModel { UniqueID = "AU0-CU" + users[1], Assigned = true });
                cal.CALConsumptionUser.Consumption_Users.Added.Add(new LicenseCALUserConsumptionEditModel { ComplianceUserID = users[2], Assigned = true, NumberAllocated = 2 });
                licenses.SaveLicense(cal);

                // These pending changes are keyed by int user ID. They add cat and turn ann's row
                // into an Assigned = false update.
                var pending = new ListChanges<int, LicenseUserConsumptionEditModel>();
                pending.Added.Add(new LicenseUserConsumptionEditModel { ComplianceUserID = users[2], Assigned = true });
                pending.Updated.Add(new LicenseUserConsumptionEditModel { ComplianceUserID = users[0], Assigned = false });

                // With the pending set applied, ann's update removes her and cat is added, leaving
                // bob and cat.
                Assert.Equal(new[] { "bob", "cat" }, licenses.GetUserConsumption(license.SoftwareLicenseID, pending).Select(u => u.UserName));
                // Without the pending set the saved list is still ann and bob, which shows the
                // pending changes were never stored.
                Assert.Equal(new[] { "ann", "bob" }, licenses.GetUserConsumption(license.SoftwareLicenseID, null).Select(u => u.UserName));
                // bob has no NumberAllocated and consumes 1; cat consumes the 2 allocated to her.
                Assert.Equal(new[] { "bob:1", "cat:2" }, licenses.GetCALUserConsumption(cal.SoftwareLicenseID, null).Select(u => u.UserName + ":" + u.Consumed));
            }
        }

        [Fact]
        public void OracleInstancesAndTheirUsersConsumeTheLicenceAllocatedToTheInstances()
        {
            using (WebHost.BeginRequest("admin", "CMLicenses_create", "CMLicenses_modify"))
            {
                var licenses = WebHost.Resolve<ILogic>().Licenses;
                XpoSession session = WebHost.Resolve<IComplianceDatabaseLayer>().GetXpoSession();
                var orcl = new Instance { InstanceName = "ORCL" };
                var test = new Instance { InstanceName = "TEST" };
                var scott = new LicenseUser { UserName = "SCOTT" };
                var hr = new LicenseUser { UserName = "HR" };
                // The instances and users are saved first so their generated IDs exist before the
                // InstanceUser rows refer to them.
                session.Save(new object[] { orcl, test, scott, hr });
                // SCOTT is on ORCL with Quantity 2 and also on TEST; HR is only on TEST.
                session.Save(new InstanceUser { InstanceID = orcl.InstanceID, LicenseUserID = scott.LicenseUserID, Quantity = 2 });
                session.Save(new InstanceUser { InstanceID = test.InstanceID, LicenseUserID = scott.LicenseUserID });
                session.Save(new InstanceUser { InstanceID = test.InstanceID, LicenseUserID = hr.LicenseUserID });
                LicenseEditModel license = NewLicense(licenses, 17, "Oracle Named User Plus Licence");
                // Instance allocations go in as Updated entries keyed by the literal prefix plus
                // the instance ID. The first assertion expects both instances to be assigned after
                // the save.
                license.InstanceConsumption.Consumption_Instances.Updated.Add(new LicenseOracleInstanceConsumptionEditModel { TreeKey = "IN" + orcl.InstanceID, Assigned = true });
                license.InstanceConsumption.Consumption_Instances.Updated.Add(new LicenseOracleInstanceConsumptionEditModel { TreeKey = "IN" + test.InstanceID, Assigned = true });
                licenses.SaveLicense(license);

                var pendingUsers = new ListChanges<int, OracleUserConsumptionEditModel>();
                // The pending entry names the user in lower case with a count of 4. The expected
                // HR row relies on it matching the user saved as HR.
                pendingUsers.Updated.Add(new OracleUserConsumptionEditModel { OracleUser = "hr", CountConsumed = 4 });

                Assert.Equal(new[] { "ORCL", "TEST" }, licenses.GetOracleInstanceConsumption(license.SoftwareLicenseID, null).Select(i => i.Name));
                // SCOTT is expected on two instances with 2 consumed. HR is on one instance and
                // shows the pending count 4 instead of a saved value.
                Assert.Equal(new[] { "SCOTT:2:2", "HR:1:4" }, licenses.GetOracleUserApplicationConsumption(license.SoftwareLicenseID, pendingUsers)
                    .Select(u => u.OracleUser + ":" + u.Instances + ":" + u.CountConsumed));
            }
        }

        [Fact]
        public void LoadingAPvuLicenceBreaksItsConsumptionDownByRegionAndSource()
        {
            using (WebHost.BeginRequest("admin", "CMLicenses_create", "CMLicenses_modify"))
            {
                var licenses = WebHost.Resolve<ILogic>().Licenses;
                var layer = WebHost.Resolve<IComplianceDatabaseLayer>();
                XpoSession session = layer.GetXpoSession();
                // This location group is the one whose region row the first assertion looks up by
                // its region label.
                var emea = new GroupEx { GroupExID = "1.900.", ParentGroupExID = "1.", GroupTypeID = 1, GroupCN = "Leeds", Path = "Locations:Leeds", TreePath = "Locations/Leeds", RegionID = 2 };
                session.Save(emea);
                // PVU-A and PVU-B sit in the location and have the same inventory source. PVU-C
                // has neither a location nor a source.
                var computers = new[]
                {
                    new ComplianceComputer { ComputerName = "PVU-A", LocationID = emea.GroupID, InventorySource = "ILMT" },
                    new ComplianceComputer { ComputerName = "PVU-B", LocationID = emea.GroupID, InventorySource = "ILMT" },
                    new ComplianceComputer { ComputerName = "PVU-C" }
                };
                session.Save(computers);
                // The policy property is set before either licence is created or loaded.
                BeaconPolicyHelper.SetPropertyValue(layer, "BIBMPVUEnableScanning", "true");
                LicenseEditModel svu = NewLicense(licenses, 25, "Sub-capacity Licence");
                LicenseEditModel pvu = NewLicense(licenses, 24, "ILMT Licence");
                // Both licences get all three computers with 100 each, so each licence has 300
                // allocated in total.
                foreach (LicenseEditModel license in new[] { svu, pvu })
                {
                    foreach (ComplianceComputer computer in computers)
                    {
                        license.ComputerConsumption.Consumption_Computers.Added.Add(new LicenseComputerConsumptionEditModel { TreeKey = computer.ComplianceComputerID.ToString(), Assigned = true, NumberAllocated = 100 });
                    }
                    licenses.SaveLicense(license);
                }
                // This stored peak row, for the sub-capacity licence in the same region, supplies
                // the date the peak assertion checks.
                session.Save(new SoftwareLicensePVURegionPeakCalculated { SoftwareLicenseID = svu.SoftwareLicenseID, RegionID = 2, PeakDate = new System.DateTime(2026, 1, 2) });

                var bySvuRegion = licenses.GetLicenseForEdit(svu.SoftwareLicenseID).Compliance.EntitlementConsumptionSection.ConsumptionByRegion;
                var byPvuSource = licenses.GetLicenseForEdit(pvu.SoftwareLicenseID).Compliance.EntitlementConsumptionSection.ConsumptionBySources;

                // Only the two located computers count in the region row: 2 × 100 = 200.
                Assert.Equal(200, bySvuRegion.Current.Headings[0].RowValues.Single(r => r.Text == "Europe, Middle East and Africa").ConsumptionValue);
                // The total also counts PVU-C, which has no location: 3 × 100 = 300.
                Assert.Equal(300, bySvuRegion.Current.TotalConsumptionValue);
                Assert.Equal(new System.DateTime(2026, 1, 2), bySvuRegion.Peaks.Headings[0].RowValues.Single(r => r.ConsumptionValue == 200).DateValue);
                // Grouped by source, the two computers with a source give 200 and PVU-C gives 100,
                // in that order.
                Assert.Equal(new[] { 200, 100 }, byPvuSource.Peaks.Headings[0].RowValues.Select(r => r.ConsumptionValue));
            }
        }

        [Fact]
        public void AssignmentAnalysisTellsWhyEachDeviceAndUserConsumesOrIsExempt()
        {
            using (WebHost.BeginRequest("admin", "CMLicenses_create", "CMLicenses_modify"))
            {
                var licenses = WebHost.Resolve<ILogic>().Licenses;
                int[] computers = Computers("WHY-A", "WHY-B");
                int[] users = Users("dan");
                // Allocations refer to the exemption reason by the ID returned here, not by its
                // text.
                int reason = licenses.SoftwareLicenseExemptionReasonEnsureExists("Test lab").SoftwareLicenseExemptionReasonID;
                LicenseEditModel device = NewLicense(licenses, 1, "Analysed Device Licence");
                device.ComputerConsumption.Consumption_Computers.Added.Add(new LicenseComputerConsumptionEditModel { TreeKey = computers[0].ToString(), Assigned = true });
                // WHY-B carries only an exemption reason and is not marked Assigned.
                device.ComputerConsumption.Consumption_Computers.Added.Add(new LicenseComputerConsumptionEditModel { TreeKey = computers[1].ToString(), SoftwareLicenseExemptionReasonID = reason });
                licenses.SaveLicense(device);
                LicenseEditModel user = NewLicense(licenses, 4, "Analysed User Licence");
                user.UserConsumption.Consumption_Users.Added.Add(new LicenseUserConsumptionEditModel { ComplianceUserID = users[0], Assigned = true });
                licenses.SaveLicense(user);

                // WHY-A has no exemption reason, so concatenating it leaves an empty last field.
                // WHY-B reports Exempt and the reason's name.
                Assert.Equal(new[] { "WHY-A:Allocated:", "WHY-B:Exempt:Test lab" }, licenses.GetLicenseAssignmentAnalysis(device.SoftwareLicenseID).Select(r => r.ObjectName + ":" + r.Reason + ":" + r.ExemptionReason));
                // The per-device analysis for WHY-B is expected to hold exactly one non-consuming
                // row, and that row names the device licence.
                Assert.Equal("Analysed Device Licence", licenses.GetDeviceLicenseAssignmentAnalysis(computers[1]).Single(r => !r.IsConsuming).LicenseName);
                Assert.Equal(new[] { "Analysed User Licence" }, licenses.GetUserLicenseAssignmentAnalysis(users[0]).Where(r => r.IsConsuming).Select(r => r.LicenseName));
            }
        }

        [Fact]
        public void AnExemptedAllocationConsumesNothing()
        {
            using (WebHost.BeginRequest("admin", "CMLicenses_create", "CMLicenses_modify"))
            {
                var licenses = WebHost.Resolve<ILogic>().Licenses;
                int[] computers = Computers("EXEMPT-A", "EXEMPT-B");
                int reason = licenses.SoftwareLicenseExemptionReasonEnsureExists("Disaster recovery").SoftwareLicenseExemptionReasonID;
                LicenseEditModel license = NewLicense(licenses, 1, "Exemption Licence");
                license.ComputerConsumption.Consumption_Computers.Added.Add(new LicenseComputerConsumptionEditModel { TreeKey = computers[0].ToString(), Assigned = true, NumberAllocated = 2 });
                license.ComputerConsumption.Consumption_Computers.Added.Add(new LicenseComputerConsumptionEditModel { TreeKey = computers[1].ToString(), Assigned = true, NumberAllocated = 2 });
                licenses.SaveLicense(license);
                // The licence is reloaded before the exemption is added. The exemption is then
                // sent as an Updated entry keyed only by tree key, without Assigned.
                LicenseEditModel exempting = licenses.GetLicenseForEdit(license.SoftwareLicenseID);
                exempting.ComputerConsumption.Consumption_Computers.Updated.Add(new LicenseComputerConsumptionEditModel { TreeKey = computers[1].ToString(), SoftwareLicenseExemptionReasonID = reason });
                licenses.SaveLicense(exempting);

                // The allocated 2 still counts for EXEMPT-A, while the exempted EXEMPT-B consumes
                // 0 despite its allocation of 2.
                Assert.Equal(new[] { 2, 0 }, licenses.GetComputerConsumption(license.SoftwareLicenseID, null).Select(c => c.Consumed));
                Assert.Equal(new[] { 2, 0 }, licenses.GetPVUComputerConsumption(license.SoftwareLicenseID, null).Select(c => c.Consumed));
                // The zero-consumption row carries the exemption reason's name.
                Assert.Equal("Disaster recovery", licenses.GetComputerConsumption(license.SoftwareLicenseID, null).Single(c => c.Consumed == 0).ExemptionReason);
            }
        }

        /// <summary>
        /// Creates and saves an empty licence of the given type with the strategy, then reloads it
        /// through the service. The licenses argument is used only for that reload, which gives
        /// callers a model carrying the new SoftwareLicenseID.
        /// </summary>
        private static LicenseEditModel NewLicense(ILicensesService licenses, int type, string name)
        {
            var strategy = WebHost.Resolve<LicenseEditPersistenceStrategy>();
            LicenseEditModel license = strategy.LoadEmpty(type);
            license.Name = name;
            strategy.Save(license);
            return licenses.GetLicenseForEdit(license.SoftwareLicenseID);
        }

        /// <summary>
        /// Saves one computer per name and returns the generated IDs in the same order as the
        /// names. The IDs are read only after Save.
        /// </summary>
        private static int[] Computers(params string[] names)
        {
            XpoSession session = WebHost.Resolve<IComplianceDatabaseLayer>().GetXpoSession();
            var computers = names.Select(n => new ComplianceComputer { ComputerName = n }).ToList();
            session.Save(computers);
            return computers.Select(c => c.ComplianceComputerID).ToArray();
        }

        /// <summary>
        /// Saves one user per name, all in domain CORP, and returns their IDs in name order.
        /// </summary>
        private static int[] Users(params string[] names)
        {
            XpoSession session = WebHost.Resolve<IComplianceDatabaseLayer>().GetXpoSession();
            var users = names.Select(n => new ComplianceUser { Domain = "CORP", UserName = n }).ToList();
            session.Save(users);
            return users.Select(u => u.ComplianceUserID).ToArray();
        }
    }
}
