/*
 * Tests the licence service's relation queries: contract and payment-schedule links, ordering by
 * contract end, enterprise group assignments, licences recommended for allocation, and the
 * unknown-users notification. Each test opens a request as "admin" with the licence create and
 * modify permissions. It builds fixtures either through the licence edit persistence strategy or
 * by saving entities straight into the XPO session, then asserts on the service's read methods.
 * NewLicense stores an empty licence and reloads it, so later links are added to a licence that
 * already has an ID. The pending ListChanges objects hold edits that are not saved and are passed
 * to the reads next to the stored state.
 */
using System;
using System.Linq;
using GalveTix.Compliance.Database.API;
using GalveTix.Database.Xpo;
using Welrotec.Web.Core.Models;
using Welrotec.Web.Data.ViewModels;
using Welrotec.Web.Logic.Example;
using Welrotec.Web.Logic.Persistence;
using Welrotec.Web.Logic.Services;
using Welrotec.Web.Logic.Services.Licenses;
using Xunit;

namespace Welrotec.Web.Logic.Tests
{
    public class LicenseRelationsTests
    {
        [Fact]
        public void ALicenceIsLinkedToContractsAndPaymentSchedulesShownWithTheUnsavedChanges()
        {
            // All arrange and assert steps run inside this request, so every Resolve call below
            // gets its services from it.
            using (WebHost.BeginRequest("admin", "CMLicenses_create", "CMLicenses_modify"))
            {
                var licenses = WebHost.Resolve<ILogic>().Licenses;
                // Two contracts with no end date; contracts[0] and contracts[1] are their IDs in
                // that order.
                int[] contracts = Contracts(null, null);
                LicenseEditModel license = NewLicense(licenses, "Contract licence");
                // Contract 0 is linked twice, alone and with payment schedule 7, so the tree has a
                // contract row with a schedule row under it.
                license.Contracts.Added.Add(new ContractPaymentTreeListModel { ContractID = contracts[0] });
                license.Contracts.Added.Add(new ContractPaymentTreeListModel { ContractID = contracts[0], PaymentScheduleID = 7 });
                license.Contracts.Added.Add(new ContractPaymentTreeListModel { ContractID = contracts[1] });
                licenses.SaveLicense(license);

                // This removal is never saved; it is only handed to the second query to show the
                // list as it would be after the edit.
                var pending = new ListChanges<string, ContractPaymentTreeListModel>();
                pending.Removed.Add(new ContractPaymentTreeListModel { ContractID = contracts[0] });

                // Tree keys are "C" plus the contract ID, with "P" plus the schedule ID added for
                // a schedule row, so contract 12 with schedule 7 gives "C12P7".
                string c0 = "C" + contracts[0], c1 = "C" + contracts[1];
                Assert.Equal(new[] { c0, c0 + "P7", c1 }, licenses.GetContractsAndRelatedPaymentSchedules(license.SoftwareLicenseID, null).Select(c => c.TreeKey));
                // Removing contract 0's row also drops its schedule row, which leaves only c1.
                Assert.Equal(new[] { c1 }, licenses.GetContractsAndRelatedPaymentSchedules(license.SoftwareLicenseID, pending).Select(c => c.TreeKey));
            }
        }

        [Fact]
        public void LicencesWhoseContractsEndAreListedSoonestFirst()
        {
            using (WebHost.BeginRequest("admin", "CMLicenses_create", "CMLicenses_modify"))
            {
                var licenses = WebHost.Resolve<ILogic>().Licenses;
                // Ends in 30 days, in 5 days and yesterday, so soonest first is the reverse of the
                // index order.
                int[] contracts = Contracts(DateTime.Today.AddDays(30), DateTime.Today.AddDays(5), DateTime.Today.AddDays(-1));
                // One licence per contract; ids[i] is the licence linked to contracts[i].
                int[] ids = contracts.Select((contract, i) =>
                {
                    LicenseEditModel license = NewLicense(licenses, "Contract expiry licence " + i);
                    license.Contracts.Added.Add(new ContractPaymentTreeListModel { ContractID = contract });
                    licenses.SaveLicense(license);
                    return license.SoftwareLicenseID;
                }).ToArray();

                // Where(ids.Contains) drops every other licence in the database but keeps the
                // service's order, so the check is yesterday (ids[2]), then 5 days (ids[1]), then
                // 30 days (ids[0]).
                Assert.Equal(new[] { ids[2], ids[1], ids[0] }, licenses.GetAllContractsExpiry().Select(l => l.SoftwareLicenseID).Where(ids.Contains));
            }
        }

        [Fact]
        public void EntitlementsAssignedToEnterpriseGroupsAreShownInTheirTreeWithTheirHistory()
        {
            using (WebHost.BeginRequest("admin", "CMLicenses_create", "CMLicenses_modify"))
            {
                var licenses = WebHost.Resolve<ILogic>().Licenses;
                XpoSession session = WebHost.Resolve<IComplianceDatabaseLayer>().GetXpoSession();
                // North sits under the root "1.", and York and Hull sit under North; each
                // GroupExID starts with its parent's ID.
                var region = new GroupEx { GroupExID = "1.950.", ParentGroupExID = "1.", GroupTypeID = 1, GroupCN = "North", Path = "Locations:North", TreePath = "Locations/North" };
                var york = new GroupEx { GroupExID = "1.950.1.", ParentGroupExID = "1.950.", GroupTypeID = 1, GroupCN = "York", Path = "Locations:North:York", TreePath = "Locations/North/York" };
                var hull = new GroupEx { GroupExID = "1.950.2.", ParentGroupExID = "1.950.", GroupTypeID = 1, GroupCN = "Hull", Path = "Locations:North:Hull", TreePath = "Locations/North/Hull" };
                session.Save(new[] { region, york, hull });
                LicenseEditModel license = NewLicense(licenses, "Group assignment licence");
                // The value 1 is the same as the groups' GroupTypeID and as the third argument of
                // GetRelatedGroups below.
                license.EnterpriseConsumption.EnterpriseGroup = (EnterpriseGroupType)1;
                license.RelatedGroups.Added.Add(new LicenseEnterpriseAssignmentEditModel { TreeKey = york.GroupExID, EntitlementCount = 5, AssignmentMethod = 1, Notes = "Initial" });
                license.RelatedGroups.Added.Add(new LicenseEnterpriseAssignmentEditModel { TreeKey = hull.GroupExID, EntitlementCount = 2, AssignmentMethod = 1 });
                licenses.SaveLicense(license);

                var pending = new ListChanges<string, LicenseEnterpriseAssignmentEditModel>();
                // Hull's pending update has a current count of 2 and a new entitlement count of 3.
                pending.Updated.Add(new LicenseEnterpriseAssignmentEditModel { TreeKey = hull.GroupExID, CurrentEntitlementCount = 2, EntitlementCount = 3 });

                // With no changes and no start group, the tree starts at the root "Locations", and
                // the ancestors without assignments show 0.
                Assert.Equal(new[] { "Locations:0", "North:0", "Hull:2", "York:5" }, licenses.GetRelatedGroups(license.SoftwareLicenseID, null, 1, null).Select(g => g.Name + ":" + g.EntitlementCount));
                // Starting at North's GroupID leaves out the root; Hull's expected 5 is its stored
                // 2 plus the pending 3, not the 3 alone.
                Assert.Equal(new[] { "North:0", "Hull:5", "York:5" }, licenses.GetRelatedGroups(license.SoftwareLicenseID, pending, 1, region.GroupID).Select(g => g.Name + ":" + g.EntitlementCount));
                // York's history has one entry, carrying the note given on assignment and its
                // total of 5.
                Assert.Equal(new[] { "Initial:5" }, licenses.GetGroupAssignmentHistory(license.SoftwareLicenseID, york.GroupExID).Select(h => h.Comments + ":" + h.Total));
            }
        }

        [Fact]
        public void TheLicencesCoveringTheApplicationsOfInstallationsAreRecommendedForAllocation()
        {
            using (WebHost.BeginRequest("admin", "CMLicenses_create", "CMLicenses_modify"))
            {
                var licenses = WebHost.Resolve<ILogic>().Licenses;
                XpoSession session = WebHost.Resolve<IComplianceDatabaseLayer>().GetXpoSession();
                var titles = new[] { new SoftwareTitle { FullName = "Recommend Writer" }, new SoftwareTitle { FullName = "Recommend Painter" } };
                session.Save(titles);
                // titles[i / 2] maps i = 0, 1, 2 to titles 0, 0, 1, so both "writer" licences
                // cover Recommend Writer and the "painter" licence covers Recommend Painter.
                int[] ids = new[] { "Recommended writer", "Recommended writer plus", "Recommended painter" }.Select((name, i) =>
                {
                    LicenseEditModel license = NewLicense(licenses, name);
                    license.Applications.Added.Add(new ApplicationListModel { SoftwareTitleID = titles[i / 2].SoftwareTitleID });
                    licenses.SaveLicense(license);
                    return license.SoftwareLicenseID;
                }).ToArray();
                var computer = new ComplianceComputer { ComputerName = "RECOMMEND-PC" };
                session.Save(computer);
                var installation = new InstalledSoftware { ComplianceComputerID = computer.ComplianceComputerID, SoftwareTitleID = titles[0].SoftwareTitleID };
                session.Save(installation);

                // All three names contain "Recommended", yet only the two licences covering the
                // installation's title are expected, in creation order.
                Assert.Equal(new[] { ids[0], ids[1] }, licenses.SearchLicensesForAllocations("Recommended", new[] { installation.InstalledSoftwareID }, true).Select(l => l.SoftwareLicenseID));
            }
        }

        [Fact]
        public void TheUnknownUsersAlertCountsTheAllocatedUsersThatTheInventoryNoLongerKnows()
        {
            using (WebHost.BeginRequest("admin", "CMLicenses_create", "CMLicenses_modify"))
            {
                var licenses = WebHost.Resolve<ILogic>().Licenses;
                XpoSession session = WebHost.Resolve<IComplianceDatabaseLayer>().GetXpoSession();
                var users = new[] { "dan", "eve", "fay" }.Select(n => new ComplianceUser { Domain = "CORP", UserName = n }).ToList();
                session.Save(users);
                // Type 4 is passed in place of the default 1, and each of the three users is added
                // as an assigned user.
                LicenseEditModel license = NewLicense(licenses, "Unknown users licence", 4);
                users.ForEach(u => license.UserConsumption.Consumption_Users.Added.Add(new LicenseUserConsumptionEditModel { ComplianceUserID = u.ComplianceUserID, Assigned = true }));
                licenses.SaveLicense(license);
                // Deleting two of the three allocated users leaves two allocations whose users no
                // longer exist.
                session.Delete(users[0]);
                session.Delete(users[1]);
                // The alert type is stored only when key 28 is absent, so the test runs whether or
                // not the database already has it; {0} in its message takes the count.
                if (session.GetObjectByKey<AlertType>(28) == null)
                {
                    session.Save(new AlertType { AlertTypeID = 28, Name = "UnknownUsers", Message = "{0} users are unknown" });
                }
                session.Save(new Alert { AlertTypeID = 28, SoftwareLicenseIDNullable = license.SoftwareLicenseID, CreationDate = DateTime.Today });

                // The expected "2 users are unknown" is the message with the two deleted users
                // filled in.
                Assert.Equal(new[] { "2 users are unknown" }, licenses.GetLicenseForEdit(license.SoftwareLicenseID).Notifications.Select(n => n.Message));
            }
        }

        /// <summary>
        /// Saves an empty licence of the given type under the name, then reloads it through the
        /// service, so the returned model carries its stored SoftwareLicenseID for the later
        /// SaveLicense; the type defaults to 1.
        /// </summary>
        private static LicenseEditModel NewLicense(ILicensesService licenses, string name, int type = 1)
        {
            var strategy = WebHost.Resolve<LicenseEditPersistenceStrategy>();
            LicenseEditModel license = strategy.LoadEmpty(type);
            license.Name = name;
            strategy.Save(license);
            return licenses.GetLicenseForEdit(license.SoftwareLicenseID);
        }

        /// <summary>
        /// Contracts ending on the days given, stored directly.
        /// </summary>
        private static int[] Contracts(params DateTime?[] ends)
        {
            XpoSession session = WebHost.Resolve<IComplianceDatabaseLayer>().GetXpoSession();
            // Each contract is numbered "CT-" plus its position and gets the end at that position;
            // a null end leaves the contract without an end date.
            var contracts = ends.Select((end, i) => new Contract { ContractNo = "CT-" + i, ContractName = "Contract " + i, EndDate = end }).ToList();
            session.Save(contracts);
            // The IDs are read after Save and follow the order of ends.
            return contracts.Select(c => c.ContractID).ToArray();
        }
    }
}
