/*
 * Tests the accounts, security, SAML error and scan-target services by running each test inside a
 * simulated web request, resolving the services from WebHost and checking the results through the
 * services' getters or through direct queries of the database session. Each test does all its work
 * inside a WebHost.BeginRequest block opened under a login, mostly "admin". The security test
 * opens a second request as one of the operators it created, so its IDs are declared outside the
 * first block. NewAccount is the shared helper that saves an enabled, interactive account and
 * returns its ID. Logins and names carry a per-test prefix, and most assertions filter by those
 * prefixes or by the returned IDs, so other rows in the store don't change the results.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Web;
using GalveTix.Compliance.Security.Sso;
using Kentor.AuthServices.Exceptions;
using Welrotec.Common.Logging.ActivityLogging;
using Welrotec.Web.Core.Profiling;
using Welrotec.Web.Logic.Services.Accounts;
using Welrotec.Web.Logic.Services.IMSettings;
using GalveTix.Compliance.Database.API;
using GalveTix.Compliance.Security.Common.Configuration;
using Welrotec.Web.Data.ViewModels;
using Welrotec.Web.Data.ViewModels.SystemOptions;
using Welrotec.Web.Logic.Example;
using Welrotec.Web.Logic.Persistence;
using Welrotec.Web.Logic.Services;
using Welrotec.Web.Logic.Configuration;
using Welrotec.Web.Logic.Services.Operators;
using Welrotec.Web.Logic.Services.Operators.EvvoDorOperations;
using Welrotec.Web.Logic.Services.Security;
using Xunit;

namespace Welrotec.Web.Logic.Tests
{
    public class AccountTests
    {
        /// <summary>
        /// The buyer is reloaded, changed and saved again, so the job-title check covers both the
        /// update path and the first save. The service account is saved without Enabled or
        /// Interactive set.
        /// </summary>
        [Fact]
        public void AccountsAreCreatedSavedDisabledAndListedWithTheirTaskSettings()
        {
            using (WebHost.BeginRequest("admin"))
            {
                IAccountsService accounts = WebHost.Resolve<ILogic>().Accounts;
                int auditor = NewAccount(accounts, "accounttests.auditor", "Auditor");
                int buyer = NewAccount(accounts, "accounttests.buyer", "Buyer");
                AccountEditModel service = accounts.Create();
                service.OperatorLogin = "accounttests.service";
                service.Name = "Inventory feed";
                service.Description = "Reads the inventory";
                accounts.Save(service);

                AccountEditModel loaded = accounts.Get(buyer);
                loaded.JobTitle = "Chief buyer";
                accounts.Save(loaded);
                accounts.ChangeStatus(new[] { auditor }, false);

                Assert.Equal("Chief buyer", accounts.Get(buyer).JobTitle);
                Assert.Contains(accounts.GetAccounts(), a => a.AccountID == auditor && !a.Enabled && a.Status == "Disabled");
                Assert.Contains(accounts.GetNewAccounts(), a => a.AccountID == buyer && a.Enabled);
                Assert.Equal("Reads the inventory", accounts.Get(service.AccountID).Description);
                // The test expects GetAccounts(null, false) to list the service account, saved
                // without Interactive, and to leave out the buyer, which NewAccount made
                // interactive.
                Assert.Contains(accounts.GetAccounts(null, false), a => a.AccountID == service.AccountID);
                Assert.DoesNotContain(accounts.GetAccounts(null, false), a => a.AccountID == buyer);
                var session = WebHost.Resolve<IComplianceDatabaseLayer>().GetXpoSession();
                // The buyer's task-type settings are read straight from the session rather than
                // through the service. OrderBy makes the comparison independent of the order in
                // which the rows are stored.
                Assert.Equal(new[] { 1, 3, 5 }, session.Query<OperatorTaskTypeSetting>().Where(s => s.ComplianceOperatorID == buyer && s.Enabled).Select(s => s.ActivityTypeID).OrderBy(id => id));
            }
        }

        /// <summary>
        /// A role with one read-only right is saved first, so the reader account can be given it
        /// and the account can be found through the role's ID.
        /// </summary>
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
                // The count is taken before the sync so that the check below can prove the sync
                // added exactly one account.
                int accountsBefore = accounts.GetAccounts().Count();
                SubscribeNetListener.EnsureStarted(WebHost.Resolve<ISignOnConfiguration>().AccountSyncUri);

                accounts.SetFnoodValbevoID("VB-19");
                // The account is initialised twice. The later call wins, so GetFnoodAccountID
                // answers "ACCT-20" and not "ACCT-19".
                accounts.InitFnoodAccount("ACCT-19", null);
                accounts.InitFnoodAccount("ACCT-20", null);
                accounts.SyncFnoodAccount();

                Assert.Equal(new[] { reader.AccountID }, accounts.GetAccounts(role.RoleID).Select(a => a.AccountID));
                Assert.Equal(new int?[] { role.RoleID }, accounts.Get(reader.AccountID).Roles.Select(r => r.RoleID));
                // The product's licence offers no access right, so the role's rights show none.
                Assert.Empty(accounts.GetAccountAccessRights(reader.AccountID, new[] { role.RoleID }));
                Assert.Equal(new[] { "ACCT-20", "VB-19" }, new[] { accounts.GetFnoodAccountID(), accounts.GetFnoodValbevoID() });
                // The FlexNet Operations stand-in signs the sync user in and names it the member of the account asked
                // for, so the sync made it an operator; the account is the one asked for, without a tenant.
                FnoodIdentity member = WebHost.Resolve<IOperatorImportService>().GetAccountMembers("ACCT-20").Single();
                Assert.Equal(new[] { "ACCT-20", "sync" }, new[] { member.AccountID, member.Username });
                Assert.Null(member.TenantUID);
                Assert.False(member.IsAdministrator);
                // "ACCT-21" was never initialised, yet the test expects it back with the asked-for
                // ID as both its name and its ID, and with the other two fields null.
                FnoodAccount account = WebHost.Resolve<IOperatorImportService>().GetAccount("ACCT-21");
                Assert.Equal(new[] { "ACCT-21", "ACCT-21", null, null }, new[] { account.accountName, account.accountID, account.valbevoID, account.fnmpTenantID });
                Assert.Equal(accountsBefore + 1, accounts.GetAccounts().Count());
                // The sync user is enabled as an operator, which is the one account the count
                // above grew by.
                Assert.True(WebHost.Resolve<ILogic>().Security.GetOperatorByLogin("sync").IsEnabled);
                // Without a session the stand-in answers nothing.
                var unsigned = new SubscribeNetService { Url = new Uri(new Uri(WebHost.Resolve<ISignOnConfiguration>().AccountSyncUri), "service/snetmgr/services/SubscribeNet").AbsoluteUri };
                Assert.Throws<WebException>(() => unsigned.Get(new AccountReference { ID = "ACCT-20" }));
            }
        }

        [Fact]
        public void OperatorsTheirRolesRightsAndSignInsAndTheSecurityOptionsAreKept()
        {
            // A fixed sign-in time lets the stored LastLogin be compared for exact equality below.
            DateTime signedIn = new DateTime(2026, 3, 4, 9, 30, 0);
            int first;
            int roleID;
            using (WebHost.BeginRequest("admin"))
            {
                ISecurityService security = WebHost.Resolve<ILogic>().Security;
                first = security.CreateOperator(new FnoodIdentity { Username = "securitytests.one", FirstName = "Sec", LastName = "One", JobTitle = "Auditor" });
                int second = security.CreateOperator(new FnoodIdentity { Username = "securitytests.two", FirstName = "Sec", LastName = "Two", ServiceMember = true });
                var roles = WebHost.Resolve<RoleEditPersistenceStrategy>();
                RoleEditModel role = roles.LoadEmpty();
                role.RoleName = "Security Tests Buyers";
                role.RoleAccessRights = new List<AccessRight> { new AccessRight { Name = "CMPurchaseOrders", PrivilegeType = PrivilegeType.ReadOnly } };
                roles.Save(role);
                roleID = role.RoleID;
                // The test finds the role's group by comparing GroupID with RoleID, so it relies
                // on a saved role's ID being its group's ID.
                GroupEx roleGroup = WebHost.Resolve<IComplianceDatabaseLayer>().GroupEx.GetAll().Single(g => g.GroupID == roleID);

                Assert.True(security.AssignRole(first, roleGroup));
                // Assigning the same role twice answers false the second time, so a duplicate
                // assignment is reported rather than added.
                Assert.False(security.AssignRole(first, roleGroup));
                Assert.True(security.EnableOperator(second, false));
                Assert.True(security.AssignWebServiceRole(second));
                Assert.Equal("Web Service", security.GetWebServiceRole().GroupCN);
                Assert.NotNull(security.CreateOperatorTenant(first, 1));
                Assert.True(security.TryRecordOperatorLogin("securitytests.one", signedIn));
                Assert.True(security.TryRecordOperatorLogout("securitytests.one"));
                // Recording a sign-in for a login that has no operator answers false instead of
                // throwing.
                Assert.False(security.TryRecordOperatorLogin("securitytests.nobody", signedIn));

                SecurityOptionsModel options = security.GetSecurityOptions();
                options.EnableAttachmentFile = true;
                options.EnableAttachmentUrl = false;
                options.AuthenticationOptions.State = SamlConfigurationState.Enabled;
                options.AuthenticationOptions.MetadataURL = "https://idp.securitytests.example/metadata";
                // The attachment and authentication options are saved through separate calls on
                // the same model. Each call is expected to store only its own part.
                security.SaveAttachmentOptions(options);
                security.SaveAuthenticationOptions(options);
                security.SaveLoginTimeoutMinutes(45);

                SecurityOptionsModel saved = security.GetSecurityOptions();
                // EnableAttachmentUpload is never set here, yet the test expects it true after the
                // save.
                Assert.Equal(new[] { true, true, false }, new[] { saved.EnableAttachmentFile, saved.EnableAttachmentUpload, saved.EnableAttachmentUrl });
                Assert.Equal(new object[] { 45, SamlConfigurationState.Enabled, "https://idp.securitytests.example/metadata" },
                    new object[] { security.GetLoginTimeoutMinutes(), saved.AuthenticationOptions.State, saved.AuthenticationOptions.MetadataURL });
                ComplianceOperator one = security.GetOperatorByLogin("securitytests.one");
                // The operator's name is expected as first and last name joined by a space: "Sec"
                // and "One" give "Sec One". LastLogout only has to be set, not equal to a given
                // time.
                Assert.Equal(new object[] { "Sec One", signedIn, true }, new object[] { one.OperatorName, one.LastLogin, one.LastLogout.HasValue });
                Assert.False(security.GetOperatorByLogin("securitytests.two").IsEnabled);
                Assert.NotNull(security.GetComplianceOperatorTenantByComplianceOperatorIDAndTenantID(first, 1));
            }
            // A new request under the operator's own login is needed, because the current-operator
            // queries answer for whoever the request is signed in as.
            using (WebHost.BeginRequest("securitytests.one"))
            {
                ISecurityService security = WebHost.Resolve<ILogic>().Security;

                // The role's read-only right on CMPurchaseOrders is expected to show up as the
                // right "CMPurchaseOrders_list". The operator's only role is answered as its ID in
                // text form.
                Assert.Contains(security.GetCurrentOperatorRights(), r => r.RoleID == roleID && r.RightName == "CMPurchaseOrders_list");
                Assert.Equal(roleID.ToString(), security.GetCurrentOperatorRoles());
            }
        }

        [Fact]
        public void FailedSamlSignOnsAreWrittenToTheActivityLogWithTheirCauseAndRequest()
        {
            using (WebHost.BeginRequest("admin"))
            {
                var handler = WebHost.Resolve<ISamlErrorHandler>();
                var context = new HttpContextWrapper(HttpContext.Current);
                var session = WebHost.Resolve<IComplianceDatabaseLayer>().GetXpoSession();
                // DefaultIfEmpty makes Max answer 0 on an empty log. The filter below then takes
                // every event instead of failing on an empty sequence.
                int lastEvent = session.Query<ActivityLogEvent>().Select(e => e.ActivityLogEventID).DefaultIfEmpty().Max();

                // The cause is nested two levels deep here. The logged message is expected to be
                // the innermost exception's text, "The signature is not valid", and not the outer
                // "Sign-on failed".
                Assert.True(handler.HandleError(context, new SamlCoreException("Sign-on failed", new Exception("Response rejected", new AuthServicesException("The signature is not valid")))));
                Assert.True(handler.HandleError(context, new SamlCoreException("The identity provider is not known")));

                var events = session.Query<ActivityLogEvent>().Where(e => e.ActivityLogEventID > lastEvent).OrderBy(e => e.ActivityLogEventID).ToList();
                Assert.Equal(new[] { EventCategory.SAMLAuthenticationFailure, EventCategory.SAMLAuthenticationFailure }, events.Select(e => e.EventTypeID));
                Assert.All(events, e => Assert.Equal(new object[] { EventSourceType.User, "SAML authentication" }, new object[] { e.SourceTypeID, e.SourceName }));
                // Parameters holds one "type=value" pair per line. For a type written as 7, the
                // line "7=abc" is matched by its "7=" prefix and Substring(2) leaves "abc". Single
                // throws if the type is missing or repeated.
                Func<ActivityLogEvent, int, string> parameter = (e, type) => e.Parameters.Split('\n').Single(p => p.StartsWith(type + "=")).Substring(type.ToString().Length + 1);
                Assert.Equal(new[] { "The signature is not valid", "The identity provider is not known" }, events.Select(e => parameter(e, EventParameterType.Message)));
                var requestUIDs = events.Select(e => parameter(e, EventParameterType.RequestUID)).Distinct();
                // Distinct collapses the two events' request UIDs. A single-element result equal
                // to the current request's UID shows that both failures were logged against this
                // request.
                Assert.Equal(new[] { RequestTracing.GetRequestUID(context) }, requestUIDs);
            }
        }

        [Fact]
        public void TheSamlAccountIDIsAnEmailAddressWhereTheTenantSettingAsksForIt()
        {
            using (WebHost.BeginRequest("admin"))
            {
                // The flag is read before the setting is written. The test expects it true at
                // first and false once the setting holds "0".
                bool before = WebHost.Resolve<IApplicationConfigurationFlags>().RequireEmailIdForSAMLAccountId;
                // No job of the program writes the setting (189): it is written to the store as the database's setup would.
                WebHost.Resolve<IComplianceDatabaseLayer>().ComplianceTenantSetting.Save(new ComplianceTenantSetting(189) { SettingValue = "0" });

                Assert.Equal(new[] { true, false }, new[] { before, WebHost.Resolve<IApplicationConfigurationFlags>().RequireEmailIdForSAMLAccountId });
            }
        }

        [Fact]
        public void TheHardwareScanTargetsAreTheVisibleBeaconTargetsByName()
        {
            using (WebHost.BeginRequest("admin"))
            {
                var session = WebHost.Resolve<IComplianceDatabaseLayer>().GetXpoSession();
                // The middle target leaves Visible unset, so it should be left out of the lookup.
                var targets = new[] { new BeaconTarget { Name = "Scan Tests Servers", Visible = true }, new BeaconTarget { Name = "Scan Tests Hidden" }, new BeaconTarget { Name = "Scan Tests Desktops", Visible = true } };
                foreach (BeaconTarget target in targets)
                {
                    session.Save(target);
                }

                var lookup = WebHost.Resolve<IMSettingsHardwareScanTargetsLookupStrategy>();

                // The expected order is by name: "Scan Tests Desktops" (targets[2]) comes before
                // "Scan Tests Servers" (targets[0]). The prefix filter keeps any other targets in
                // the store out of the comparison.
                Assert.Equal(new object[] { targets[2].BeaconTargetID, targets[0].BeaconTargetID },
                    lookup.Lookup(null).Where(e => e.Value.StartsWith("Scan Tests")).Select(e => e.Key));
                Assert.True(lookup.SupportsContextFreeLookup);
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

                // The second argument is the account to leave out of the check. A login counts as
                // taken when another account holds it, including when the ID given is 0, and not
                // when the only holder is that account itself.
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

                // One call mixes a new account with account 1. It checks both a status change that
                // applies and one that leaves the signed-in operator as it was.
                accounts.ChangeStatus(new[] { disabled, 1 }, false);

                var listed = accounts.GetAccounts().Where(a => a.AccountID == enabled || a.AccountID == disabled || a.AccountID == 1).ToDictionary(a => a.AccountID, a => a.Status);
                Assert.Equal("Enabled", listed[enabled]);
                Assert.Equal("Disabled", listed[disabled]);
                // The signed-in operator is not disabled by its own change.
                Assert.Equal("Enabled", listed[1]);
            }
        }

        /// <summary>
        /// Save fills AccountID on the model, which is why the ID is read after the call. Enabled
        /// and Interactive are set so that callers get an account that lists as enabled and
        /// interactive.
        /// </summary>
        internal static int NewAccount(IAccountsService accounts, string login, string name)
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
