using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace Welrotec.Web.Core.Models
{
    /// <summary>
    /// The rows of a query whose text values contain the search text (all rows where it is empty).
    /// </summary>
    public class SearchQueryable<T> : IQueryable<T>
    {
        private readonly IQueryable<T> m_Query;
        private readonly string m_SearchText;
        private readonly Func<T, string>[] m_SearchFields;

        public SearchQueryable(IQueryable<T> query, string searchText)
        {
            Ensure.ArgumentNotNull("query", query);
            m_Query = query;
            m_SearchText = searchText;
        }

        /// <summary>
        /// The rows of a query whose named text values contain the search text (all rows where it is empty).
        /// </summary>
        /// <param name="searchProperties">The names of the properties searched.</param>
        public SearchQueryable(IQueryable<T> query, string searchText, params string[] searchProperties)
            : this(query, searchText)
        {
            m_SearchFields = TextFields(p => searchProperties.Contains(p.Name));
        }

        /// <summary>
        /// The rows of a query whose values of the given fields contain the search text (all rows where it is empty).
        /// </summary>
        public SearchQueryable(IQueryable<T> query, string searchText, params Expression<Func<T, string>>[] searchFields)
            : this(query, searchText)
        {
            m_SearchFields = searchFields.Select(f => f.Compile()).ToArray();
        }

        /// <summary>
        /// The rows of a query that is searched already (such as by the database's own search), as they are.
        /// </summary>
        /// <param name="searched">Whether the query has been searched: its rows are taken as they are either way.</param>
        public SearchQueryable(IQueryable<T> query, bool searched)
            : this(query, (string)null)
        {
        }

        public IEnumerator<T> GetEnumerator()
        {
            if (String.IsNullOrWhiteSpace(m_SearchText))
            {
                return m_Query.GetEnumerator();
            }
            Func<T, string>[] fields = m_SearchFields ?? TextFields(p => true);
            string searchText = m_SearchText.Trim();
            return m_Query.AsEnumerable()
                .Where(row => fields.Any(f => (f(row) ?? String.Empty).IndexOf(searchText, StringComparison.CurrentCultureIgnoreCase) >= 0))
                .GetEnumerator();
        }

        public Type ElementType
        {
            get { return typeof(T); }
        }

        /// <summary>
        /// The found rows as a query, for callers that query them further.
        /// </summary>
        public Expression Expression
        {
            get { return Found().Expression; }
        }

        public IQueryProvider Provider
        {
            get { return Found().Provider; }
        }

        private IQueryable<T> Found()
        {
            return String.IsNullOrWhiteSpace(m_SearchText) ? m_Query : this.AsEnumerable().ToList().AsQueryable();
        }

        /// <summary>
        /// The readers of the text properties of the rows that the filter takes.
        /// </summary>
        private static Func<T, string>[] TextFields(Func<System.Reflection.PropertyInfo, bool> include)
        {
            return typeof(T).GetProperties().Where(p => p.PropertyType == typeof(string) && p.CanRead && include(p))
                .Select(p => (Func<T, string>)(row => (string)p.GetValue(row))).ToArray();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
