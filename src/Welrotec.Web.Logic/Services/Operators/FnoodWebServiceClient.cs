using System;
using System.Collections.Generic;
using System.Linq;
using Welrotec.Web.Core;
using Welrotec.Common.Logging;
using Welrotec.Web.Logic.Configuration;
using Welrotec.Web.Logic.Services.Operators.EvvoDorOperations;

namespace Welrotec.Web.Logic.Services.Operators
{
    /// <summary>
    /// Class for communicating with the EvvoDor Operations / On Demand web services
    /// </summary>
    internal class FnoodWebServiceClient : IDisposable
    {
        private const string DefaultSyncPassword = "<sync-password>";

        private const string FNMP_TenantID_FieldName = "FNMP_TENANT_ID";
        private static readonly ILogger log = LogManager.GetLogger<OperatorImportService>();

        private ISignOnConfiguration m_signOnConf = null;
        private SubscribeNetService m_fnoodService = null;

        /// <summary>
        /// Create a new FnoodWebServiceClient. Set it up for the environment specified in signOnConf.
        /// </summary>
        /// <param name="signOnConf"></param>
        public FnoodWebServiceClient(ISignOnConfiguration signOnConf)
        {
            Ensure.ArgumentNotNull(nameof(signOnConf), signOnConf);
            m_signOnConf = signOnConf;
            ServiceUri = new System.Uri(m_signOnConf.AccountSyncUri);

            SyncPartnerCode = m_signOnConf.AccountSyncPartnerCode;
            SyncUsername = m_signOnConf.AccountSyncUser;
            SyncPassword = m_signOnConf.AccountSyncPassword;

            // A null or empty configured password falls back to DefaultSyncPassword instead of
            // being sent as is.
            if (string.IsNullOrEmpty(SyncPassword)) { SyncPassword = DefaultSyncPassword; }

            m_fnoodService = new SubscribeNetService();
            m_fnoodService.Url = new System.Uri(ServiceUri, "service/snetmgr/services/SubscribeNet").AbsoluteUri;
        }

        /// <summary>
        /// FNO-OD service endpoint URI.
        /// </summary>
        protected Uri ServiceUri
        {
            get;
            private set;
        }

        /// <summary>
        /// EvvoDor Operations Syncronize Partner Code.
        /// </summary>
        private string SyncPartnerCode
        {
            get;
            set;
        }

        /// <summary>
        /// EvvoDor Operations Syncronize Username.
        /// </summary>
        private string SyncUsername
        {
            get;
            set;
        }

        /// <summary>
        /// EvvoDor Operations Syncronize Password.
        /// </summary>
        private string SyncPassword
        {
            get;
            set;
        }

        /// <summary>
        /// Open communication with the FNO-OD service
        /// </summary>
        public bool Open()
        {
            // Returns false for an empty session ID and for any exception. Errors are logged and
            // never rethrown, so callers must check the result before making further calls.
            bool success = false;

            try
            {
                string sessionID = m_fnoodService.Login(SyncUsername, SyncPassword, SyncPartnerCode);

                success = !string.IsNullOrEmpty(sessionID);

                if (success)
                {
                    // The session ID is kept on the proxy as a header, so the Get, Find and Logout
                    // calls that follow run in this session.
                    var header = new SessionHeader { SessionID = sessionID };
                    m_fnoodService.SessionHeaderValue = header;
                }
            }
            catch (Exception e)
            {
                success = false;
                log.Error(e, "Failed to log on to FNO-OD web service");
            }

            return success;
        }

        /// <summary>
        /// Get FNO-OD account
        /// </summary>
        /// <param name="accountID">Account ID to match in the FNO-OD system</param>
        /// <returns>Account matching the accountID</returns>
        public EvvoDorOperations.Account GetAccount(string accountID)
        {
            // Returns null when the service finds nothing, when the result is not an Account (the
            // cast throws), or on any exception; each case is logged.
            Ensure.ArgumentNotEmpty(nameof(accountID), accountID);
            Account account = null;
            var accountReference = new AccountReference { ID = accountID };

            try
            {
                account = (Account)m_fnoodService.Get(accountReference);

                if (account == null)
                {
                    log.Error("Could not get FNO-OD account \"{0}\"", accountID);
                }
            }
            catch (Exception e)
            {
                log.Error(e, "Exception trying to get FNO-OD account \"{0}\"", accountID);
            }

            return account;
        }

        /// <summary>
        /// Parse tenant UID from account
        /// </summary>
        /// <param name="account">FNO-OD account object</param>
        /// <returns>Tenant UID</returns>
        public string GetTenantUID(Account account)
        {
            // Expects a non-null account. Returns null when the account has no user-defined
            // fields, or none whose code equals FNMP_TENANT_ID (case-sensitive); among duplicates
            // the first match wins.
            UserDefinedField tenantFNMPidUdf = null;

            if (account.UserDefinedField != null)
            {
                tenantFNMPidUdf = account.UserDefinedField.FirstOrDefault(udf => udf.code == FNMP_TenantID_FieldName);
            }

            string tenantFNMPid = tenantFNMPidUdf?.Value;
            return tenantFNMPid;
        }

        /// <summary>
        /// Get all FNO-OD account members
        /// </summary>
        /// <param name="account">FNO-OD account object</param>
        /// <returns>Members of the account</returns>
        public IEnumerable<Member> GetMembers(Account account)
        {
            Ensure.ArgumentNotNull(nameof(account), account);

            IEnumerable<Member> members = null;

            try
            {
                // Only active members of the account are requested.
                var membersRef = new AccountMembersReference { ActiveOnly = true, ID = account.Reference.ID };
                var membersObj = m_fnoodService.Find(membersRef);

                if (membersObj == null)
                {
                    log.Error("Could not get FNO-OD account members for account \"{0}\"", account.Reference.ID);
                }
                else
                {
                    // Cast is deferred: elements are converted when the caller enumerates, outside
                    // this try, so a non-Member element throws there.
                    members = membersObj.Cast<Member>();
                }
            }
            catch (Exception e)
            {
                log.Error(e, "Exception trying to sync account \"{0}\"", account.Reference.ID);
            }

            // Null means the lookup failed or the service returned nothing.
            return members;
        }

        /// <summary>
        /// Close communication with the FNO-OD service
        /// </summary>
        public void Close()
        {
            try
            {
                // Logout errors are logged and swallowed, so a failed logout does not replace the
                // caller's result.
                m_fnoodService.Logout();
            }
            catch (Exception e)
            {
                log.Error(e, "Exception logging out of FNO-OD");
            }
        }

        /// <summary>
        /// Perform application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            // Only disposes the proxy and does not log out, so Close must be called first to end
            // an open session.
            m_fnoodService.Dispose();
        }
    }
}
