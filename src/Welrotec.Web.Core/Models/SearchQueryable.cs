using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace Welrotec.Web.Core.Models
{
    /// <summary>
    /// The rows of a query whose text values contain the search text (all rows where it is empty); a query itself,
    /// which further conditions narrow, read when it runs.
    /// </summary>
    public class SearchQueryable<T> : IQueryable<T>
    {
        private readonly IQueryable<T> m_Query;
        private readonly string m_SearchText;
        private readonly IQueryable<T> m_Searched;
        private string[] m_SearchProperties;

        public SearchQueryable(IQueryable<T> query, string searchText)
        {
            Ensure.ArgumentNotNull("query", query);
            m_Query = query;
            m_SearchText = searchText;
            m_Searched = Rows().AsQueryable();
        }

        public Type ElementType
        {
            get { return typeof(T); }
        }

        public Expression Expression
        {
            get { return m_Searched.Expression; }
        }

        public IQueryProvider Provider
        {
            get { return m_Searched.Provider; }
        }

        /// <summary>
        /// The rows of a query whose named text values contain the search text (all rows where it is empty).
        /// </summary>
        /// <param name="searchProperties">The names of the properties searched.</param>
        public SearchQueryable(IQueryable<T> query, string searchText, params string[] searchProperties)
            : this(query, searchText)
        {
            m_SearchProperties = searchProperties;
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
            var textProperties = typeof(T).GetProperties()
                .Where(p => p.PropertyType == typeof(string) && p.CanRead && (m_SearchProperties == null || m_SearchProperties.Contains(p.Name)))
                .ToList();
            string searchText = m_SearchText.Trim();
            return m_Query.AsEnumerable()
                .Where(row => textProperties.Any(p => ((string)p.GetValue(row) ?? String.Empty).IndexOf(searchText, StringComparison.CurrentCultureIgnoreCase) >= 0))
                .GetEnumerator();
        }

        /// <summary>
        /// The searched rows, read each time they are enumerated.
        /// </summary>
        private IEnumerable<T> Rows()
        {
            using (IEnumerator<T> rows = GetEnumerator())
            {
                while (rows.MoveNext())
                {
                    yield return rows.Current;
                }
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
