// Stand-in for the product's SQL Server compliance database (part of the database stand-in in
// stubs/ComplianceDatabase): the views, table functions, SQL functions and T-SQL statements of reports and
// their folders, each computing its answer from the stored rows. Besides the statements that the report
// builder compiles (see ComplianceDatabase.Reports.Sql.cs), a report's query may select columns of one table,
// read through a data reader (XpoSession.GetReaderFromSql) into its snapshot:
//   SELECT [TOP (@RowLimit)] col [AS [Name]], ... | * FROM dbo.Table [alias]
//   [WHERE col = @P|'text'|number AND col <> ... AND col LIKE ...] [ORDER BY col [ASC|DESC], ...]
// and its rows are computed from the table's stored rows; TOP with a negative limit reads all rows.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using GalveTix.Compliance.Database.API;
using GalveTix.Database.Xpo;
using Welrotec.Web.Data.ViewModels.Reports;

namespace GalveTix.Compliance.Database.Impl.API
{
    public static partial class ComplianceDatabase
    {
        private const string c_ReportSelectPattern =
            @"^\s*SELECT\s+(?:TOP\s*\(\s*(?<top>@\w+|\d+)\s*\)\s+)?(?<columns>.+?)\s+FROM\s+(?:dbo\.|\[dbo\]\.)\[?(?<table>\w+)\]?" +
            @"(?:\s+(?:AS\s+)?(?!WHERE\b|ORDER\b)(?<alias>\w+))?(?:\s+WHERE\s+(?<where>.+?))?(?:\s+ORDER\s+BY\s+(?<order>.+?))?\s*;?\s*$";

        private static void RegisterReports()
        {
            // The reports that the signed-in operator may see: the public ones and the operator's own private ones.
            XpoSession.RegisterView(session => VisibleReports(session).Select(r => new ComplianceSavedSearchCurrentUser
            {
                ComplianceSavedSearchID = r.ComplianceSavedSearchID,
                ComplianceSavedSearchSystemIDNullable = r.ComplianceSavedSearchSystemIDNullable,
                SearchName = r.SearchName,
                Description = r.Description,
                SearchXML = r.SearchXML,
                SavedSearchLink = r.SavedSearchLink,
                SavedSearchFilter = r.SavedSearchFilter,
                ComplianceSearchFolderID = r.ComplianceSearchFolderID,
                RestrictedAccessTypeID = r.RestrictedAccessTypeID,
                CreatedByOperatorID = r.CreatedByOperatorID
            }));

            // The list of reports: the visible reports of existing folders, each with the path of its folder (".1.5.9.").
            XpoSession.RegisterView(session =>
            {
                Dictionary<int, ComplianceSearchFolder> folders = session.Query<ComplianceSearchFolder>().ToDictionary(f => f.ComplianceSearchFolderID);
                return VisibleReports(session).Where(r => folders.ContainsKey(r.ComplianceSearchFolderID)).Select(r => new ReportListModel
                {
                    Id = r.ComplianceSavedSearchID,
                    Title = r.SearchName,
                    CanDelete = !r.ComplianceSavedSearchSystemIDNullable.HasValue,
                    FolderID = r.ComplianceSearchFolderID,
                    FolderPath = FolderPath(folders, r.ComplianceSearchFolderID),
                    RestrictedAccessTypeID = r.RestrictedAccessTypeID,
                    SavedSearchLink = r.SavedSearchLink,
                    SystemId = r.ComplianceSavedSearchSystemIDNullable ?? 0
                });
            });

            XpoSession.RegisterView(session => session.Query<ComplianceOperator>().Select(o => new OperatorSearchModel
            {
                ComplianceOperatorID = o.ComplianceOperatorID,
                OperatorLogin = o.OperatorLogin,
                OperatorName = o.OperatorName
            }));

            XpoSession.RegisterTableFunction("dbo.Tree_ReportFolderTreeModel", (session, args) =>
                ReportFolderTree(session, ((XpoXmlValue)args[0]).Xml, Convert.ToBoolean(args[2]), Convert.ToInt32(args[3]), Convert.ToInt32(args[4])));

            // The statements that a report and the drop-down of a report column run over the tables.
            XpoSession.RegisterStatement(c_TableSelectPattern, (session, match, parameters) => SelectFromTables(session, match.Value, parameters));

            // The queries of reports that select columns of one table (registered after the statements above, which they would also match).
            XpoSession.RegisterStatement(c_ReportSelectPattern, ReportSelect);

            XpoSession.RegisterSqlFunction("dbo.HasPrivateReports", (session, args) =>
            {
                int operatorID = Convert.ToInt32(args[0]);
                int folderID = Convert.ToInt32(args[1]);
                return session.Query<ComplianceSavedSearch>().Any(r => r.ComplianceSearchFolderID == folderID
                    && r.RestrictedAccessTypeID == (int)RestrictedAccessType.Private
                    && r.CreatedByOperatorID != operatorID);
            });
        }

        /// <summary>
        /// The reports that the signed-in operator may see.
        /// </summary>
        private static IEnumerable<ComplianceSavedSearch> VisibleReports(XpoSession session)
        {
            int? operatorID = CurrentOperatorID(session);
            return session.Query<ComplianceSavedSearch>().ToList()
                .Where(r => r.RestrictedAccessTypeID != (int)RestrictedAccessType.Private || r.CreatedByOperatorID == operatorID);
        }

        /// <summary>
        /// The path of the folder: the IDs of the folders from the top down to it, each between dots.
        /// </summary>
        private static string FolderPath(Dictionary<int, ComplianceSearchFolder> folders, int folderID)
        {
            var ids = new List<int>();
            ComplianceSearchFolder folder;
            while (folders.TryGetValue(folderID, out folder) && !ids.Contains(folderID))
            {
                ids.Insert(0, folderID);
                if (!folder.ParentFolderIDNullable.HasValue)
                {
                    break;
                }
                folderID = folder.ParentFolderIDNullable.Value;
            }
            return "." + string.Join(".", ids) + ".";
        }

        /// <summary>
        /// dbo.Tree_ReportFolderTreeModel: the folders under the root folder that the operator may see (public ones and
        /// the operator's own private ones); all of them where all are expanded, otherwise the root's children and the
        /// children of the expanded folders.
        /// </summary>
        private static IEnumerable<ReportFolderTreeModel> ReportFolderTree(XpoSession session, string expandedXml, bool expandAll, int rootFolderID, int operatorID)
        {
            var expanded = new HashSet<int>(string.IsNullOrEmpty(expandedXml)
                ? Enumerable.Empty<int>()
                : XElement.Parse(expandedXml).Elements("id").Select(id => (int)id));
            List<ComplianceSearchFolder> folders = session.Query<ComplianceSearchFolder>().ToList()
                .Where(f => f.RestrictedAccessTypeID != (int)RestrictedAccessType.Private || f.CreatedByOperatorID == operatorID)
                .ToList();
            var result = new List<ReportFolderTreeModel>();
            var parents = new Queue<int>(new[] { rootFolderID });
            while (parents.Count > 0)
            {
                int parentID = parents.Dequeue();
                foreach (ComplianceSearchFolder child in folders.Where(f => f.ParentFolderIDNullable == parentID).OrderBy(f => f.Name))
                {
                    result.Add(new ReportFolderTreeModel { Id = child.ComplianceSearchFolderID, ParentId = parentID, TreeName = child.Name });
                    if (expandAll || expanded.Contains(child.ComplianceSearchFolderID))
                    {
                        parents.Enqueue(child.ComplianceSearchFolderID);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// The rows of a report's query: the selected columns of the table's rows that meet its conditions, in its order.
        /// </summary>
        private static DataTable ReportSelect(XpoSession session, Match match, IDictionary<string, object> parameters)
        {
            string tableName = match.Groups["table"].Value;
            Type table = typeof(GalveTix.Database.API.DatabaseObject).Assembly.GetTypes()
                .FirstOrDefault(t => t.Namespace == "GalveTix.Compliance.Database.API" && t.Name.Equals(tableName, StringComparison.OrdinalIgnoreCase)
                    && typeof(GalveTix.Database.API.DatabaseObject).IsAssignableFrom(t));
            if (table == null)
            {
                throw new NotSupportedException("dbo." + tableName);
            }

            var columns = ReportColumns(table, match.Groups["columns"].Value);
            IEnumerable<object> rows = ((IEnumerable)session.Query(table)).Cast<object>().ToList();

            if (match.Groups["where"].Success)
            {
                foreach (string condition in Regex.Split(match.Groups["where"].Value, @"\s+AND\s+", RegexOptions.IgnoreCase))
                {
                    rows = rows.Where(ReportCondition(table, condition.Trim(), parameters)).ToList();
                }
            }

            if (match.Groups["order"].Success)
            {
                IOrderedEnumerable<object> ordered = null;
                foreach (string part in match.Groups["order"].Value.Split(','))
                {
                    Match order = Regex.Match(part.Trim(), @"^(?:\w+\.)?\[?(\w+)\]?(?:\s+(ASC|DESC))?$", RegexOptions.IgnoreCase);
                    if (!order.Success)
                    {
                        throw new NotSupportedException("ORDER BY " + part.Trim());
                    }
                    PropertyInfo property = ReportColumn(table, order.Groups[1].Value);
                    bool descending = order.Groups[2].Value.Equals("DESC", StringComparison.OrdinalIgnoreCase);
                    Func<object, object> key = row => property.GetValue(row);
                    ordered = ordered == null
                        ? (descending ? rows.OrderByDescending(key, ReportValueComparer.Instance) : rows.OrderBy(key, ReportValueComparer.Instance))
                        : (descending ? ordered.ThenByDescending(key, ReportValueComparer.Instance) : ordered.ThenBy(key, ReportValueComparer.Instance));
                }
                rows = ordered.ToList();
            }

            if (match.Groups["top"].Success)
            {
                int top = Convert.ToInt32(ReportValue(match.Groups["top"].Value, parameters), CultureInfo.InvariantCulture);
                if (top >= 0)
                {
                    rows = rows.Take(top).ToList();
                }
            }

            var result = new DataTable(tableName);
            foreach (var column in columns)
            {
                result.Columns.Add(column.Key, Nullable.GetUnderlyingType(column.Value.PropertyType) ?? column.Value.PropertyType);
            }
            foreach (object row in rows)
            {
                result.Rows.Add(columns.Select(c => c.Value.GetValue(row) ?? DBNull.Value).ToArray());
            }
            return result;
        }

        /// <summary>
        /// The selected columns, each its name in the result and the table's property that it reads.
        /// </summary>
        private static List<KeyValuePair<string, PropertyInfo>> ReportColumns(Type table, string columns)
        {
            if (columns.Trim() == "*")
            {
                return table.GetProperties()
                    .Where(p => p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0 && p.DeclaringType != typeof(GalveTix.Database.API.DatabaseObject))
                    .Select(p => new KeyValuePair<string, PropertyInfo>(p.Name, p))
                    .ToList();
            }
            return columns.Split(',').Select(column =>
            {
                Match match = Regex.Match(column.Trim(), @"^(?:\w+\.)?\[?(\w+)\]?(?:\s+AS\s+\[?([^\]]+?)\]?)?$", RegexOptions.IgnoreCase);
                if (!match.Success)
                {
                    throw new NotSupportedException("SELECT " + column.Trim());
                }
                PropertyInfo property = ReportColumn(table, match.Groups[1].Value);
                return new KeyValuePair<string, PropertyInfo>(match.Groups[2].Success ? match.Groups[2].Value : property.Name, property);
            }).ToList();
        }

        private static PropertyInfo ReportColumn(Type table, string name)
        {
            PropertyInfo property = table.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
            if (property == null)
            {
                throw new NotSupportedException("dbo." + table.Name + "." + name);
            }
            return property;
        }

        /// <summary>
        /// A condition of a report's query: a column compared (=, &lt;&gt;, LIKE) with a parameter, a text or a number.
        /// Texts compare without regard to case, as the database's collation does; NULL meets no comparison.
        /// </summary>
        private static Func<object, bool> ReportCondition(Type table, string condition, IDictionary<string, object> parameters)
        {
            Match match = Regex.Match(condition, @"^(?:\w+\.)?\[?(\w+)\]?\s*(=|<>|!=|LIKE)\s*(@\w+|'(?:[^']|'')*'|-?\d+(?:\.\d+)?)$", RegexOptions.IgnoreCase);
            if (!match.Success)
            {
                throw new NotSupportedException("WHERE " + condition);
            }
            PropertyInfo property = ReportColumn(table, match.Groups[1].Value);
            string op = match.Groups[2].Value.ToUpperInvariant();
            object value = ReportValue(match.Groups[3].Value, parameters);
            if (op == "LIKE")
            {
                var like = new Regex("^" + Regex.Replace(Convert.ToString(value, CultureInfo.InvariantCulture), @"%|_|[^%_]+", m => m.Value == "%" ? ".*" : m.Value == "_" ? "." : Regex.Escape(m.Value)) + "$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
                return row =>
                {
                    object column = property.GetValue(row);
                    return column != null && like.IsMatch(Convert.ToString(column, CultureInfo.InvariantCulture));
                };
            }
            return row =>
            {
                object column = property.GetValue(row);
                if (column == null || value == null)
                {
                    return false;
                }
                bool equal = ReportValueComparer.Instance.Compare(column, value) == 0;
                return op == "=" ? equal : !equal;
            };
        }

        /// <summary>
        /// The value of a parameter (by its name, with or without the @), a text literal or a number.
        /// </summary>
        private static object ReportValue(string token, IDictionary<string, object> parameters)
        {
            if (token.StartsWith("@", StringComparison.Ordinal))
            {
                object value;
                if (parameters.TryGetValue(token, out value) || parameters.TryGetValue(token.Substring(1), out value))
                {
                    return value == DBNull.Value ? null : value;
                }
                throw new InvalidOperationException(string.Format("Must declare the scalar variable \"{0}\".", token));
            }
            if (token.StartsWith("'", StringComparison.Ordinal))
            {
                return token.Substring(1, token.Length - 2).Replace("''", "'");
            }
            return decimal.Parse(token, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Compares the values of a report's columns: numbers by value, texts without regard to case, others by their own order.
        /// </summary>
        private sealed class ReportValueComparer : IComparer<object>
        {
            public static readonly ReportValueComparer Instance = new ReportValueComparer();

            public int Compare(object x, object y)
            {
                if (x == null || y == null)
                {
                    return x == null ? (y == null ? 0 : -1) : 1;
                }
                if (IsNumber(x) && IsNumber(y))
                {
                    return Convert.ToDecimal(x, CultureInfo.InvariantCulture).CompareTo(Convert.ToDecimal(y, CultureInfo.InvariantCulture));
                }
                if (x is string || y is string)
                {
                    return string.Compare(Convert.ToString(x, CultureInfo.InvariantCulture), Convert.ToString(y, CultureInfo.InvariantCulture), StringComparison.OrdinalIgnoreCase);
                }
                return Comparer<object>.Default.Compare(x, y);
            }

            private static bool IsNumber(object value)
            {
                return value is int || value is long || value is short || value is byte || value is decimal || value is double || value is float;
            }
        }
    }
}
