using System;
using System.Collections;
using System.Linq;
using DevExpress.Data.Filtering;
using DevExpress.Data.Filtering.Helpers;

namespace GalveTix.Database.Xpo
{
    /// <summary>
    /// Criteria on queries of a session.
    /// </summary>
    public static class QueryableExtensions
    {
        /// <summary>
        /// The session whose rows the query reads, or null where it reads no session's rows (a query of objects in memory).
        /// </summary>
        public static XpoSession GetSession(this IQueryable query)
        {
            var sessionQuery = query as ISessionQuery;
            return sessionQuery != null ? sessionQuery.Session : null;
        }

        /// <summary>
        /// The query narrowed to the rows that meet the condition.
        /// </summary>
        public static IQueryable<T> AppendWhere<T>(this IQueryable<T> query, CriteriaOperator criteria)
        {
            var evaluator = new ExpressionEvaluator(criteria);
            return query.Where(row => evaluator.Fit(row));
        }

        /// <summary>
        /// The first rows of the query, as many as the count.
        /// </summary>
        public static IQueryable Take(this IQueryable query, int count)
        {
            return (IQueryable)typeof(Queryable).GetMethod("Take").MakeGenericMethod(query.ElementType).Invoke(null, new object[] { query, count });
        }

        /// <summary>
        /// The values of the operand for the rows of the query.
        /// </summary>
        public static IQueryable MakeSelect(this IQueryable query, CriteriaOperator operand)
        {
            var evaluator = new ExpressionEvaluator(operand);
            return query.Cast<object>().Select(row => evaluator.Evaluate(row));
        }
    }
}
