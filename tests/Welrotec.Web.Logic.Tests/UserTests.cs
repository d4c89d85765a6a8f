/*
 * Drives the users and tenant services through one admin request per test, reading the services
 * from the container. The private helpers at the end create users, licences, computers and
 * contracts, and make allocations. One test covers a user's lifecycle and history. Two others
 * build a user's related rows and then release or transfer a chosen part of them through a
 * handover. Selections are made with the handover tree's keys. The last test reads tenancy answers
 * before and after the current operator is linked to a tenant.
 */
using System.Linq;
using GalveTix.Compliance.Database.API;
using GalveTix.Database.Xpo;
using Welrotec.Web.Data.ViewModels;
using Welrotec.Web.Data.ViewModels.Tenants;
using Welrotec.Web.Core.Models;
using Welrotec.Web.Data.ViewModels.Users;
using Welrotec.Web.Logic.Example;
using Welrotec.Web.Logic.Persistence;
using Welrotec.Web.Logic.Services;
using Welrotec.Web.Logic.Services.Tenants;
using Welrotec.Web.Logic.Services.Users;
using Xunit;

namespace Welrotec.Web.Logic.Tests
{
    public class UserTests
    {
        private static readonly string[] s_ContractRights = { "CMContracts_create", "CMContracts_modify" };

        [Fact]
        public void UsersAreCreatedLoadedUpdatedListedSearchedAndDeletedWithTheirHistory()
        {
            using (WebHost.BeginRequest("admin"))
            {
                IUsersService users = WebHost.Resolve<ILogic>().Users;
                // The persistence strategy loads the same edit model that GetUserForEdit returns,
                // so a change saved through the service can start from either.
                var strategy = WebHost.Resolve<UserPersistenceStrategy>();
                int ada = NewUser(users, "Ada", "Usertests", "ada@usertests.example");
                int alan = NewUser(users, "Alan", "Usertests", "alan@usertests.example");

                UserEditModel loaded = strategy.Load(ada);
                loaded.JobTitle = "Analyst";
                loaded.ManagerUserId = alan;
                users.SaveUser(loaded);

                UserEditModel reloaded = users.GetUserForEdit(ada);
                // The manager is stored by ID but read back as the manager's full name.
                Assert.Equal(new[] { "Analyst", "Alan Usertests" }, new[] { reloaded.JobTitle, reloaded.Manager });
                Assert.Equal("Ada Usertests", users.GetUserNameById(ada));
                // The lowercase query matches the capitalised last name, so the search is expected
                // to ignore case. Ordering by ID makes the comparison independent of the search's
                // own order.
                Assert.Equal(new[] { ada, alan }, users.SearchForUsers("usertests").Select(u => u.ComplianceUserID).OrderBy(id => id));
                // The user being handed over is left out of the handover candidates, even though
                // that user matches the query.
                Assert.Equal(new[] { alan }, users.SearchUserToHandover("usertests", ada).Select(u => u.ComplianceUserID));
                Assert.Contains(users.GetUsers(), u => u.ComplianceUserID == alan && u.Email == "alan@usertests.example");
                Assert.Equal(new[] { "Created", "Updated", "Updated" }, users.GetUserHistory(ada).OrderBy(h => h.ComplianceHistoryID).Select(h => h.Action));
                Assert.Contains(users.GetUserHistory(ada), h => h.PropertyName == "JobTitle" && h.NewValue == "Analyst");

                // DeleteUsers returns how many users it removed.
                Assert.Equal(1, users.DeleteUsers(new[] { alan }));

                // Deleting the manager clears the reference held by the managed user rather than
                // leaving a dangling ID.
                Assert.Null(users.GetUserForEdit(ada).ManagerUserId);
                Assert.Equal(new[] { ada }, users.SearchForUsers("usertests").Select(u => u.ComplianceUserID));
                // History stays readable for a deleted user and ends with a Deleted row.
                Assert.Contains(users.GetUserHistory(alan), h => h.Action == "Deleted");
            }
        }

        [Fact]
        public void AUsersRelatedListsAreAnsweredAndItsResourcesReleased()
        {
            // The contract rights let NewContract save contracts in this request.
            using (WebHost.BeginRequest("admin", s_ContractRights))
            {
                IUsersService users = WebHost.Resolve<ILogic>().Users;
                int grace = NewUser(users, "Grace", "Listtests", null);
                int[] licenses = { NewLicense("User Tests Managed One", grace), NewLicense("User Tests Managed Two", grace) };
                int[] computers = { NewComputer("USERTESTS-PC1", grace, "User Tests Laptop"), NewComputer("USERTESTS-PC2", grace, null) };
                // Only the first licence is allocated. The second stays managed-only until the
                // pending change below.
                Allocate(users, grace, licenses[0]);
                int[] contracts = { NewContract("UT-2", grace), NewContract("UT-3", grace) };
                // The pending addition stands for an unsaved row in the licences grid. It is
                // passed only to GetUserRelatedSoftwareLicense, which is expected to merge it with
                // the saved allocation.
                var added = new ListChanges<string, UserLicensesConsumptionModel>();
                added.Added.Add(new UserLicensesConsumptionModel { ID = "new1", SoftwareLicenseID = licenses[1], SoftwareLicenseAllocationStatus = 1 });

                Assert.Equal(computers, users.GetComputers(grace).Select(c => c.ComplianceComputerID).OrderBy(id => id));
                // Only the computer linked to an asset yields an entry, so the second computer
                // adds nothing.
                Assert.Equal(new[] { "User Tests Laptop" }, users.GetUserAsset(grace).Select(a => a.ShortDescription));
                Assert.Equal(licenses, users.GetUserResponsibilityLicense(grace).Select(l => l.SoftwareLicenseID).OrderBy(id => id));
                Assert.Equal(licenses, users.GetUserRelatedSoftwareLicense(grace, added).Select(l => l.SoftwareLicenseID).OrderBy(id => id));
                Assert.Equal(contracts, users.GetUserContracts(grace).Select(c => c.ContractID).OrderBy(id => id));
                Assert.True(users.GetHandoverInfo(grace).HasResposibilities);
                // Tree IDs are a group letter followed by "letter_id" children. Here C holds
                // computers, L holds licences and A comes next. Take(7) stops before the rows that
                // follow.
                Assert.Equal(new[] { "C", "C_" + computers[0], "C_" + computers[1], "L", "L_" + licenses[0], "L_" + licenses[1], "A" },
                    users.GetUserHandoverTree(grace).Take(7).Select(r => r.ID));

                // SelectedKeys is comma-separated. A bare letter selects a whole group and
                // "letter_id" selects one row. Here that is one computer, every licence, every
                // asset and one contract.
                users.SaveUserHandover(new UserHandoverEditModel { UserId = grace, SelectedKeys = "C_" + computers[0] + ",L,A,K_" + contracts[0], HandoverAction = (int)UserHandoverModel.Action.Release });

                Assert.Equal(new[] { computers[1] }, users.GetComputers(grace).Select(c => c.ComplianceComputerID));
                Assert.Empty(users.GetUserResponsibilityLicense(grace));
                // Releasing the L group also clears the allocation, and a null change list is
                // accepted.
                Assert.Empty(users.GetUserRelatedSoftwareLicense(grace, null));
                Assert.Equal(new[] { contracts[1] }, users.GetUserContracts(grace).Select(c => c.ContractID));
                // Groups left with no rows, L and A, drop out of the tree. K now appears because
                // its remaining contract is within view.
                Assert.Equal(new[] { "C", "C_" + computers[1], "K", "K_" + contracts[1] }, users.GetUserHandoverTree(grace).Select(r => r.ID));
            }
        }

        [Fact]
        public void AHandoverMovesTheRelatedRowsToTheOtherUser()
        {
            using (WebHost.BeginRequest("admin", s_ContractRights))
            {
                IUsersService users = WebHost.Resolve<ILogic>().Users;
                int from = NewUser(users, "Hedy", "Handovertests", null);
                int to = NewUser(users, "Joan", "Handovertests", null);
                int license = NewLicense("User Tests Handed Over", from);
                int kept = NewLicense("User Tests Kept", from);
                int computer = NewComputer("USERTESTS-PC3", from, null);
                Allocate(users, from, license);
                int contract = NewContract("UT-1", from);

                // The computer, asset and contract groups move whole. Only one licence moves, so
                // the second licence stays with the first user.
                users.SaveUserHandover(new UserHandoverEditModel
                {
                    UserId = from,
                    SelectedKeys = "C,A,K,L_" + license,
                    HandoverAction = (int)UserHandoverModel.Action.Transfer,
                    TransferredUserId = to
                });

                Assert.Equal(new[] { computer }, users.GetComputers(to).Select(c => c.ComplianceComputerID));
                Assert.Equal(new[] { license }, users.GetUserResponsibilityLicense(to).Select(l => l.SoftwareLicenseID));
                Assert.Equal(new[] { license }, users.GetUserRelatedSoftwareLicense(to, null).Select(l => l.SoftwareLicenseID));
                Assert.Equal(new[] { contract }, users.GetUserContracts(to).Select(c => c.ContractID));
                Assert.Empty(users.GetUserContracts(from));
                Assert.Equal(new[] { kept }, users.GetUserResponsibilityLicense(from).Select(l => l.SoftwareLicenseID));
                Assert.Empty(users.GetComputers(from));
                Assert.Empty(users.GetUserRelatedSoftwareLicense(from, null));
            }
        }

        [Fact]
        public void TheTenantIsFoundByHostAndOfferedToTheOperatorsThatMayWorkOnIt()
        {
            using (WebHost.BeginRequest("admin"))
            {
                ITenantService tenants = WebHost.Resolve<ITenantService>();
                var dropDown = WebHost.Resolve<TenantSelectionValueRangeLookupStrategy>();
                // Captured before the operator is linked to a tenant, for comparison with the
                // lookups after the call below.
                var before = dropDown.Lookup().Select(e => e.Value).ToList();
                string readOnlyBefore = tenants.GetReadOnlyTenantUIDByCurrentOperator();

                WebHost.Resolve<ILogic>().Security.CreateOperatorTenant(1, 1);

                Assert.Equal(new[] { "Unauthorized tenants", "Welrotec" }, before);
                Assert.Equal(new[] { "Authorized tenants", "Welrotec" }, dropDown.Lookup().Select(e => e.Value));
                // The dropdown shows the display name, while its key is the lowercase tenant UID.
                Assert.Equal("welrotec", (string)dropDown.Lookup(null).Last().Key);
                // The read-only tenant UID is null until the call above and is the tenant's UID
                // after it.
                Assert.Equal(new[] { null, "welrotec" }, new[] { readOnlyBefore, tenants.GetReadOnlyTenantUIDByCurrentOperator() });
                Assert.False(tenants.IsMultiTenantEnabled());
                // With multi-tenancy off, the current tenant has no UID, yet its organisation ID
                // is still 1.
                Assert.Null(tenants.GetCurrentTenant().TenantUID);
                Assert.Equal(1, tenants.GetCurrentTenantOrganizationID());
                // Assert.Same compares by reference, so each DomainTenancyResult answer is a
                // shared instance.
                Assert.Same(DomainTenancyResult.NotPresent, tenants.GetTenantByHostname("localhost"));
                // The broker's stand-in knows no tenant by its domain.
                Assert.Same(DomainTenancyResult.TenantNotFound, tenants.GetTenantByHostname("acme.welrotec.example"));
                Assert.Same(DomainTenancyResult.NotPresent, tenants.GetTenancyResultFor("welrotec"));
                Assert.False(tenants.AllowAutomaticReadOnlyOperatorAccess("welrotec"));
                Assert.NotNull(tenants.GetTenantSettings());
            }
        }

        /// <summary>
        /// Allocates the licence to the user, as the licences grid of the user's edit page does.
        /// </summary>
        private static void Allocate(IUsersService users, int userID, int licenseID)
        {
            // The user is reloaded so the save carries the current state along with the one added
            // grid row.
            UserEditModel user = users.GetUserForEdit(userID);
            // The "new" prefix plus the licence ID gives each pending row its own temporary key.
            user.AssociatedLicenses.Added.Add(new UserLicensesConsumptionModel { ID = "new" + licenseID, SoftwareLicenseID = licenseID, SoftwareLicenseAllocationStatus = 1 });
            users.SaveUser(user);
        }

        /// <summary>
        /// A contract that the user is responsible for, saved through the contract service.
        /// </summary>
        private static int NewContract(string number, int responsibleUserID)
        {
            var contracts = WebHost.Resolve<ILogic>().Contract;
            ContractEditModel contract = contracts.GetEmptyContractForEdit(ContractType.General);
            contract.ContractNo = number;
            contract.Responsibilities.Added.Add(new ContractResponsibilitesEditModel { ComplianceUserID = responsibleUserID });
            contracts.SaveContract(contract);
            // The new ID is read from the model after the save, so SaveContract is expected to
            // fill it in.
            return contract.ContractId;
        }

        private static int NewLicense(string name, int managerUserID)
        {
            var strategy = WebHost.Resolve<LicenseEditPersistenceStrategy>();
            LicenseEditModel license = strategy.LoadEmpty(1);
            license.Name = name;
            // The manager set here is what GetUserResponsibilityLicense reports for that user.
            license.Ownership.ManagerUserID = managerUserID;
            strategy.Save(license);
            return license.SoftwareLicenseID;
        }

        /// <summary>
        /// A computer assigned to the user, with the asset it is linked to where a description is given; written to the
        /// store, as inventory makes computers.
        /// </summary>
        private static int NewComputer(string name, int userID, string assetDescription)
        {
            XpoSession session = WebHost.Resolve<IComplianceDatabaseLayer>().GetXpoSession();
            var computer = new ComplianceComputer { ComputerName = name, ComplianceComputerTypeID = 1, ComplianceComputerStatusID = 1, AssignedUserIDNullable = userID };
            if (assetDescription != null)
            {
                var asset = new Asset { ShortDescription = assetDescription };
                // The asset is saved first so that its ID exists before the computer points to it.
                session.Save(asset);
                computer.AssetID = asset.AssetID;
            }
            session.Save(computer);
            return computer.ComplianceComputerID;
        }

        private static int NewUser(IUsersService users, string firstName, string lastName, string email)
        {
            UserEditModel user = users.GetEmptyUserForEdit();
            user.FirstName = firstName;
            user.LastName = lastName;
            // The full name is set explicitly, and GetUserNameById returns it as first name, a
            // space, then last name.
            user.FullName = firstName + " " + lastName;
            user.Email = email;
            users.SaveUser(user);
            return user.ComplianceUserId;
        }
    }
}
