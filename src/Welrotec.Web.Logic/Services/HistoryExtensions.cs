/*
 * Returns history rows of a ComplianceHistoryI18N-derived type from an XpoSession as a deferred
 * IQueryable. The predicate overload builds on the plain overload, so both read the same source.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using Welrotec.Web.Data.ViewModels;
using GalveTix.Database.Xpo;

namespace Welrotec.Web.Logic.Services
{
    /// <summary>
    /// This class exposes extension methods to get views of History
    /// </summary>
    public static class HistoryExtensions
    { 
        public static IQueryable<THistoryListModel> GetHistoryModel<THistoryListModel>(this XpoSession session)
            where THistoryListModel : ComplianceHistoryI18N, new()
        {
            return session.Query<THistoryListModel>();
        }

        public static IQueryable<THistoryListModel> GetHistoryModel<THistoryListModel>(this XpoSession session, Expression<Func<THistoryListModel, bool>> predicate)
             where THistoryListModel : ComplianceHistoryI18N, new()
        {
            // The predicate is added to the deferred query. Nothing runs until the caller
            // enumerates the result.
            return GetHistoryModel<THistoryListModel>(session).Where(predicate);
        }
    }

}
