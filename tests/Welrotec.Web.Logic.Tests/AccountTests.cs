using System.Collections.Generic;
using System.Linq;
using GalveTix.Compliance.Database.API;
using Welrotec.Web.Data.ViewModels;
using Welrotec.Web.Logic.Example;
using Welrotec.Web.Logic.Persistence;
using Welrotec.Web.Logic.Services;
using Welrotec.Web.Logic.Services.Operators;
using Xunit;

namespace Welrotec.Web.Logic.Tests
{
    public class AccountTests
    {
        [Fact]
        public void AccountsAreCreatedSavedDisabledAndListedWithTheirTaskSettings()
        {
            using (WebHost.BeginRequest("admin"))
            {
                IAccountsService accounts = WebHost.Resolve<ILogic>().Accounts;
                int auditor = NewAccount(accounts, "accounttests.auditor", "Auditor");
                int buyer = NewAccount(accounts, "accounttests.buyer", "Buyer");

                AccountEditModel loaded = accounts.Get(buyer);
                loaded.JobTitle = "Chief buyer";
                accounts.Save(loaded);
                accounts.ChangeStatus(new[] { auditor }, false);

                Assert.Equal("Chief buyer", accounts.Get(buyer).JobTitle);
                Assert.Contains(accounts.GetAccounts(), a => a.AccountID == auditor && !a.Enabled && a.Status == "Disabled");
                Assert.Contains(accounts.GetNewAccounts(), a => a.AccountID == buyer && a.Enabled);
                var session = WebHost.Resolve<IComplianceDatabaseLayer>().GetXpoSession();
                Assert.Equal(new[] { 1, 3, 5 }, session.Query<OperatorTaskTypeSetting>().Where(s => s.ComplianceOperatorID == buyer && s.Enabled).Select(s => s.ActivityTypeID).OrderBy(id => id));
            }
        }

        [Fact]
        public void AnAccountsRightsAndTheSynchronisationWithFlexNetOperationsAreAnswered()
        {
            using (WebHost.BeginRequest("admin"))
            {
                IAccountsService accounts = WebHost.Resolve<ILogic>().Accounts;
                var roles = WebHost.Resolve<RoleEditPersistenceStrategy>();
                RoleEditModel role = roles.LoadEmpty();
                role.RoleName = "Account Tests Readers";
                role.RoleAccessRights = new List<AccessRight> { new AccessRight { Name = "CMVendors", PrivilegeType = PrivilegeType.ReadOnly } };
                roles.Save(role);
                AccountEditModel reader = accounts.Create();
                reader.OperatorLogin = "accounttests.reader";
                reader.Name = "Reader";
                reader.Interactive = true;
                reader.Roles = new List<AccountRoles> { new AccountRoles { RoleID = role.RoleID } };
                accounts.Save(reader);
                int accountsBefore = accounts.GetAccounts().Count();

                accounts.SetFnoodValbevoID("VB-19");
                accounts.InitFnoodAccount("ACCT-19", null);
                accounts.InitFnoodAccount("ACCT-20", null);
                accounts.SyncFnoodAccount();

                Assert.Equal(new int?[] { role.RoleID }, accounts.Get(reader.AccountID).Roles.Select(r => r.RoleID));
                // The product's licence offers no access right, so the role's rights show none.
                Assert.Empty(accounts.GetAccountAccessRights(reader.AccountID, new[] { role.RoleID }));
                Assert.Equal(new[] { "ACCT-20", "VB-19" }, new[] { accounts.GetFnoodAccountID(), accounts.GetFnoodValbevoID() });
                // The FlexNet Operations stand-in gives no session, so the account has no members to synchronise.
                Assert.Null(WebHost.Resolve<IOperatorImportService>().GetAccountMembers("ACCT-20"));
                Assert.Null(WebHost.Resolve<IOperatorImportService>().GetAccount("ACCT-20"));
                Assert.Equal(accountsBefore, accounts.GetAccounts().Count());
            }
        }

        [Fact]
        public void ALoginHeldByAnotherAccountIsReportedAndItsOwnIsNot()
        {
            using (WebHost.BeginRequest("admin"))
            {
                IAccountsService accounts = WebHost.Resolve<ILogic>().Accounts;
                int first = NewAccount(accounts, "accounttests.first", "First");
                int second = NewAccount(accounts, "accounttests.second", "Second");

                Assert.True(accounts.AccountLoginExists("accounttests.first", second));
                Assert.True(accounts.AccountLoginExists("accounttests.first", 0));
                Assert.False(accounts.AccountLoginExists("accounttests.first", first));
                Assert.False(accounts.AccountLoginExists("accounttests.nobody", 0));
            }
        }

        [Fact]
        public void ADisabledAccountIsListedWithItsStatus()
        {
            using (WebHost.BeginRequest("admin"))
            {
                IAccountsService accounts = WebHost.Resolve<ILogic>().Accounts;
                int enabled = NewAccount(accounts, "accounttests.enabled", "Enabled");
                int disabled = NewAccount(accounts, "accounttests.disabled", "Disabled");

                accounts.ChangeStatus(new[] { disabled, 1 }, false);

                var listed = accounts.GetAccounts().Where(a => a.AccountID == enabled || a.AccountID == disabled || a.AccountID == 1).ToDictionary(a => a.AccountID, a => a.Status);
                Assert.Equal("Enabled", listed[enabled]);
                Assert.Equal("Disabled", listed[disabled]);
                // The signed-in operator is not disabled by its own change.
                Assert.Equal("Enabled", listed[1]);
            }
        }

        private static int NewAccount(IAccountsService accounts, string login, string name)
        {
            AccountEditModel account = accounts.Create();
            account.OperatorLogin = login;
            account.Name = name;
            account.Enabled = true;
            account.Interactive = true;
            accounts.Save(account);
            return account.AccountID;
        }
    }
}
