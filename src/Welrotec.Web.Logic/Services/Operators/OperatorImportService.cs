/*
 * Fetches an account and its active members from the FNO-OD web service and maps them into local
 * view models. Each public method builds its own client from the stored sign-on configuration,
 * calls Open to log in, makes its lookups, then calls Close to log out before the using block
 * disposes the client. The client logs its own failures and returns null or false instead of
 * throwing, so a failed login, a missing account or a failed member lookup all make these methods
 * return null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welrotec.Common.Logging;
using Welrotec.Web.Core;
using Welrotec.Web.Core.Caching;
using Welrotec.Web.Data.ViewModels;
using Welrotec.Web.Logic.Configuration;
using GalveTix.Compliance.Database.API;
using GalveTix.Compliance.Security.Sso;

namespace Welrotec.Web.Logic.Services.Operators
{
    /// <summary>
    /// Service for managing Operator data import from EvvoDor Operations / On Demand
    /// </summary>
    public class OperatorImportService : LogicServiceBase<IOperatorImportService>, IOperatorImportService
    {
        private static readonly ILogger log = LogManager.GetLogger<OperatorImportService>();

        /// <summary>
        /// Kept only to build a fresh client for each call; no client or login session is shared
        /// between calls.
        /// </summary>
        private ISignOnConfiguration m_signOnConf = null;

        /// <summary>
        /// Create a new OperatorImportService configured for the given environment.
        /// </summary>
        /// <param name="databaseLayer"></param>
        /// <param name="signOnConf"></param>
        public OperatorImportService(IComplianceDatabaseLayer databaseLayer, ISignOnConfiguration signOnConf)
            : base(databaseLayer)
        {
            // Failing here, at construction, stops a null configuration from reaching the client
            // constructor later.
            Ensure.ArgumentNotNull(nameof(signOnConf), signOnConf);
            m_signOnConf = signOnConf;
        }

        /// <summary>
        /// Get FNO-OD account
        /// </summary>
        /// <param name="accountID">Account ID to match in the FNO-OD system</param>
        /// <returns>Account matching the accountID</returns>
        public FnoodAccount GetAccount(string accountID)
        {
            FnoodAccount account = null;

            using (FnoodWebServiceClient fnood = new FnoodWebServiceClient(m_signOnConf))
            {
                // A false result means the login failed or returned an empty session ID; the
                // account stays null and Close is skipped, since there is no session to end.
                bool opened = fnood.Open();

                if (opened)
                {
                    EvvoDorOperations.Account acct = fnood.GetAccount(accountID);

                    if (acct != null)
                    {
                        account = new FnoodAccount
                        {
                            accountName = acct.AccountName,
                            accountID = acct.Reference.ID,
                            valbevoID = acct.Reference.ValbevoID
                        };

                        // Null when the account has no user-defined field with the tenant code.
                        string tenantFNMPid = fnood.GetTenantUID(acct);
                        account.fnmpTenantID = tenantFNMPid;
                    }

                    // Logs out before the using block disposes the client; any logout error is
                    // logged, not thrown.
                    fnood.Close();
                }
            }

            return account;
        }

        /// <summary>
        /// Get FNO-OD account members
        /// </summary>
        /// <param name="accountID">Account ID to match in the FNO-OD system</param>
        /// <returns>Members of the account</returns>
        [Cache(CacheScope.Session, 60)]
        public IEnumerable<FnoodIdentity> GetAccountMembers(string accountID)
        {
            IEnumerable<FnoodIdentity> members = null;

            using (FnoodWebServiceClient fnood = new FnoodWebServiceClient(m_signOnConf))
            {
                bool opened = fnood.Open();

                if (opened)
                {
                    EvvoDorOperations.Account acct = fnood.GetAccount(accountID);

                    if (acct != null)
                    {
                        string tenantID = fnood.GetTenantUID(acct);

                        // The warning does not stop the import; members are still returned, with
                        // TenantUID set to this null or empty value.
                        if (string.IsNullOrEmpty(tenantID))
                        {
                            log.Warn("Account \"{0}\" has an empty or missing FNMP Tenant ID", accountID);
                        }

                        var fnooMembers = fnood.GetMembers(acct);

                        if (fnooMembers != null)
                        {
                            // ToList runs the projection once, while the client is still open, so
                            // the Count below and the caller do not re-run it. A null
                            // AdminPrivilege becomes false, and a member with no user-defined
                            // fields is not a service member.
                            members = fnooMembers.Select(member => new FnoodIdentity
                            {
                                AccountID = accountID,
                                TenantUID = tenantID,

                                IsAdministrator = member.AdminPrivilege == null ? false : (bool)member.AdminPrivilege,
                                FirstName = member.FirstName,
                                LastName = member.LastName,
                                JobTitle = member.JobTitle,
                                Username = member.Reference.Email,
                                MemberNote = member.MemberNote,
                                ServiceMember = member.UserDefinedField == null ? false : FnoodIdentity.IsServiceMemberUdfEnabled(member.UserDefinedField.Select(m => new Udf(m.code, m.Value)))
                            }).ToList();

                            log.Info("Read {1} member(s) from account \"{0}\"", accountID, members.Count());
                        }
                    }

                    fnood.Close();
                }
            }

            // Null, not empty, when login, account lookup or member lookup failed.
            return members;
        }
    }
}
