using System.Collections.Generic;
using Welrotec.Web.Data.ViewModels;

namespace Welrotec.Web.Logic.Services.Operators
{
    /// <summary>
    /// Account operations. IsUnscopedUser decides which Oracle LMS evidence document an operator
    /// receives: the unscoped one, or one scoped to that operator.
    /// </summary>
    public interface IAccountsService : ILogicService
    {
        /// <summary>
        /// Gets the active Fnood Identiy Account ID.
        /// </summary>
        /// <returns>FNOOD Account identifier.</returns>
        string GetFnoodAccountID();

        /// <summary>
        /// Sets the active FNOOD Account ID.
        /// </summary>
        /// <param name="accountID">FNOOD Idenity account id.</param>
        void SetFnoodAccountID(string accountID);

        /// <summary>
        /// Gets the FNOOD valbevo identifier.
        /// </summary>
        /// <returns>FNOOD valbevo identifier.</returns>
        string GetFnoodValbevoID();

        /// <summary>
        /// Sets the Fnood valbevo identifier.
        /// </summary>
        /// <param name="accountID">FNOOD Idenity account id.</param>
        void SetFnoodValbevoID(string accountID);

        /// <summary>
        /// Set up the active Fnood account. Either rebuild the FNOOD database, if it is a new tenant, 
        /// or, if the database already exists, synchronize its data with the information retrieved 
        /// from the CI server.
        /// </summary>
        /// <param name="accountID">Fnood Account identifier.</param>
        /// <param name="tenantID">The tenant ID.</param>
        /// <returns>false if the database is missing and it has been rebuilt by this method.</returns>
        bool InitFnoodAccount(string accountID, string tenantID);

        /// <summary>
        /// Syncronize the FNOOD database with the information retrieved from the CI server.
        /// </summary>
        void SyncFnoodAccount();

        /// <summary>
        /// Both filters are nullable. Leaving them out calls the method without a role or
        /// interactive filter value.
        /// </summary>
        IEnumerable<AccountListModel> GetAccounts(int? roleID = null, bool? interactive = null);

        IEnumerable<NewAccountView> GetNewAccounts();

        void Save(AccountEditModel account);

        AccountEditModel Create();

        AccountEditModel Get(int id);

        /// <summary>
        /// The batch flag defaults to false, so ordinary callers need not pass it.
        /// </summary>
        void ChangeStatus(int[] ids, bool isEnabled, bool inBatchProcess = false);

        IEnumerable<AccessRightView> GetAccountAccessRights(int id, int[] roleIds);

        /// <summary>
        /// Takes the account ID as well as the login, so the check is tied to a specific account.
        /// </summary>
        bool AccountLoginExists(string accountLogin, int accountID);
        bool HasUserAccessToEnterpriseWide();
        /// <summary>
        /// Callers branch on this between unscoped and operator-scoped data.
        /// </summary>
        bool IsUnscopedUser();
    }
}
