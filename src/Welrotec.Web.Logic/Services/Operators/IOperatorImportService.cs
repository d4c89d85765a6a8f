/*
 * Declares two lookups keyed by a string account id: one returns the account, the other returns
 * its member identities.
 */
using GalveTix.Compliance.Security.Sso;
using System.Collections.Generic;
using Welrotec.Web.Data.ViewModels;

namespace Welrotec.Web.Logic.Services.Operators
{
    public interface IOperatorImportService : ILogicService
    {
        FnoodAccount GetAccount(string accountID);
        IEnumerable<FnoodIdentity> GetAccountMembers(string accountID);
    }
}
