using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Welrotec.Web.Core.Models
{
    /// <summary>
    /// The rows of a query whose text values contain the search text (all rows where it is empty).
    /// </summary>
    public class SearchQueryable<T> : IEnumerable<T>
    {
        private readonly IQueryable<T> m_Query;
        private readonly string m_SearchText;
        private readonly string[] m_SearchProperties;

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

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
