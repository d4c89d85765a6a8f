using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using GalveTix.Database.Xpo;

namespace Welrotec.Web.Core.Models
{
    /// <summary>
    /// The rows of a grid or tree grid. The service's query runs each time the rows are read, and the rows are
    /// narrowed to those that contain the search text (unless the query has narrowed the tree to them); where the grid
    /// sends an action on some of its rows (<see cref="GridAction"/> on <see cref="GridActionKeys"/>), the rows are
    /// copied into a snapshot session of their own, the service's grid action changes them there, and the rows
    /// are read from the snapshot.
    /// </summary>
    /// <typeparam name="T">The model of a row.</typeparam>
    public class GridQueryable<T> : IEnumerable<T>
    {
        private readonly IQueryable<T> m_Source;
        private readonly string m_SearchText;
        private readonly Func<GridQueryable<T>, IQueryable<T>, IQueryable<T>> m_Query;
        private readonly Action<GridQueryable<T>, IQueryable<T>, XpoSession, string> m_GridAction;
        private bool m_InGridAction;
        private bool m_Searched;

        /// <param name="source">The rows.</param>
        /// <param name="searchText">The text that the rows shown contain (all rows where it is empty).</param>
        /// <param name="query">Prepares the session and narrows the rows; run each time the rows are read.</param>
        public GridQueryable(IQueryable<T> source, string searchText, Func<GridQueryable<T>, IQueryable<T>, IQueryable<T>> query)
            : this(source, searchText, query, null)
        {
        }

        /// <param name="source">The rows.</param>
        /// <param name="query">Prepares the session and narrows the rows; run each time the rows are read.</param>
        public GridQueryable(IQueryable<T> source, Func<GridQueryable<T>, IQueryable<T>, IQueryable<T>> query)
            : this(source, null, query, null)
        {
        }

        /// <param name="source">The rows, already read.</param>
        /// <param name="query">Narrows the rows; run each time the rows are read.</param>
        public GridQueryable(IEnumerable<T> source, Func<GridQueryable<T>, IQueryable<T>, IQueryable<T>> query)
            : this(source.AsQueryable(), null, query, null)
        {
        }

        /// <param name="source">The rows.</param>
        /// <param name="query">Prepares the session and narrows the rows; run each time the rows are read.</param>
        /// <param name="gridAction">Applies the grid's action to the rows of the snapshot session.</param>
        public GridQueryable(IQueryable<T> source, Func<GridQueryable<T>, IQueryable<T>, IQueryable<T>> query, Action<GridQueryable<T>, IQueryable<T>, XpoSession, string> gridAction)
            : this(source, null, query, gridAction)
        {
        }

        public GridQueryable(IQueryable<T> source, string searchText, Func<GridQueryable<T>, IQueryable<T>, IQueryable<T>> query, Action<GridQueryable<T>, IQueryable<T>, XpoSession, string> gridAction)
        {
            Ensure.ArgumentNotNull("source", source);
            Ensure.ArgumentNotNull("query", query);
            m_Source = source;
            m_SearchText = searchText;
            m_Query = query;
            m_GridAction = gridAction;
        }

        /// <summary>
        /// The action that the grid sends on some of its rows, such as "adding", "add", "update" or "delete"; null for none.
        /// </summary>
        public object GridAction { get; set; }

        /// <summary>
        /// Whether the grid shows its rows as a tree.
        /// </summary>
        public bool IsTree { get; set; }

        /// <summary>
        /// The keys of the rows that the grid has expanded, or null where it has expanded none.
        /// </summary>
        public IList ExpandedIds { get; set; }

        /// <summary>
        /// The keys of the rows that <see cref="GridAction"/> is on.
        /// </summary>
        public IEnumerable GridActionKeys { get; set; }

        /// <summary>
        /// Whether the grid shows all rows, rather than those that it has opened.
        /// </summary>
        public bool IncludeAllRows { get; set; }

        /// <summary>
        /// The nodes of a tree from the top level down (TreeLevel, TreeKey and TreeParentKey of the model): where
        /// there is search text, those whose text values contain it, with their ancestors down from the top level.
        /// </summary>
        /// <param name="queryable">The nodes.</param>
        /// <param name="topLevel">The level of the nodes shown at the top: 1 for the roots.</param>
        public IQueryable<T> GetTreeQueryable(IQueryable<T> queryable, int topLevel)
        {
            PropertyInfo level = typeof(T).GetProperty("TreeLevel");
            m_Searched = true;
            return Search(queryable.AsEnumerable().Where(node => (int)level.GetValue(node) >= topLevel).ToList());
        }

        /// <summary>
        /// The rows: where there is search text, those whose text values contain it, with their ancestors where the
        /// model is a tree's node (TreeKey and TreeParentKey).
        /// </summary>
        private IQueryable<T> Search(List<T> nodes)
        {
            if (String.IsNullOrWhiteSpace(m_SearchText))
            {
                return nodes.AsQueryable();
            }
            PropertyInfo key = typeof(T).GetProperty("TreeKey");
            PropertyInfo parentKey = typeof(T).GetProperty("TreeParentKey");
            string searchText = m_SearchText.Trim();
            List<PropertyInfo> textProperties = typeof(T).GetProperties()
                .Where(p => p.PropertyType == typeof(string) && p.CanRead && p != key && p != parentKey).ToList();
            Func<T, bool> contains = node => textProperties.Any(p => ((string)p.GetValue(node) ?? String.Empty).IndexOf(searchText, StringComparison.CurrentCultureIgnoreCase) >= 0);
            if (key == null || parentKey == null)
            {
                return nodes.Where(contains).ToList().AsQueryable();
            }
            Dictionary<string, T> nodesByKey = nodes.ToDictionary(node => (string)key.GetValue(node));
            var shown = new HashSet<string>();
            foreach (T found in nodes.Where(contains))
            {
                T node = found;
                while (node != null && shown.Add((string)key.GetValue(node)))
                {
                    string parent = (string)parentKey.GetValue(node);
                    node = parent != null && nodesByKey.ContainsKey(parent) ? nodesByKey[parent] : default(T);
                }
            }
            return nodes.Where(node => shown.Contains((string)key.GetValue(node))).AsQueryable();
        }

        public IEnumerator<T> GetEnumerator()
        {
            m_Searched = false;
            IQueryable<T> rows = m_Query(this, m_Source);
            if (!m_Searched)
            {
                rows = Search(rows.ToList());
            }
            if (m_GridAction == null || GridAction == null || m_InGridAction)
            {
                return rows.ToList().GetEnumerator();
            }
            var snapshotSession = new XpoSession(true);
            snapshotSession.SaveBulk(rows.ToList(), ensureObjectType: typeof(T).Name);
            m_InGridAction = true;
            try
            {
                m_GridAction(this, snapshotSession.Query<T>(), snapshotSession, "Grid/" + typeof(T).Name);
            }
            finally
            {
                m_InGridAction = false;
            }
            return snapshotSession.Query<T>().ToList().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
