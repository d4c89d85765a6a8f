/*
 * Turns a report's search XML into one T-SQL SELECT statement plus a mapping of its columns to
 * result fields. CompileSearchXml takes the first object under the root and hands it to a fresh
 * Compilation. AddObject walks the object tree depth-first: it gives each object an alias, adds
 * its columns to the select list and the mapping, recurses into the objects of its relations, and
 * only then turns its filters into WHERE conditions. ToSql puts the FROM source first and then
 * left-joins the other objects in the order they were added. EnsureSearchCompiled runs this for a
 * stored report and keeps only the statement.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using GalveTix.Compliance.Database.API;
using GalveTix.Compliance.Logic.Core.API.CustomView;
using GalveTix.Database.Xpo;
using Newtonsoft.Json;

namespace GalveTix.Compliance.Logic.Core.Impl.Database
{
    /// <summary>
    /// A report that an operator built: compiles its search XML (the objects, their columns and relations, and
    /// the filters) into the T-SQL statement that selects its rows and the mapping of its columns to the fields
    /// of the results.
    /// </summary>
    public class SearchUserDefined
    {
        private readonly IComplianceDatabaseLayer m_DatabaseLayer;

        public SearchUserDefined(IComplianceDatabaseLayer databaseLayer)
        {
            // A null layer fails here rather than on the first use of Session.
            if (databaseLayer == null)
            {
                throw new ArgumentNullException("databaseLayer");
            }
            m_DatabaseLayer = databaseLayer;
        }

        private XpoSession Session
        {
            // Each read asks the layer for its session again; nothing is cached here.
            get { return m_DatabaseLayer.GetXpoSession(); }
        }

        /// <summary>
        /// Compiles the saved report's search XML and keeps the statement with the report, as the statement it runs.
        /// </summary>
        public void EnsureSearchCompiled(int savedSearchId)
        {
            // The mapping is compiled too but dropped, since only the statement is stored with the
            // report.
            ComplianceSavedSearch report = Session.EnsureObjectByKey<ComplianceSavedSearch>(savedSearchId);
            string sql;
            CustomViewColumnMappingCollection columnMapping;
            CompileSearchXml(report.SearchXML, out sql, out columnMapping);
            report.SearchSQL = sql;
            Session.Save(report);
        }

        /// <summary>
        /// Compiles the search XML into the statement that selects the report's rows and the mapping of its columns.
        /// </summary>
        public void CompileSearchXml(string searchXml, out string sql, out CustomViewColumnMappingCollection columnMapping)
        {
            // Malformed XML makes Parse throw, and so does a null string.
            XDocument xml = XDocument.Parse(searchXml);
            // Only the first object element under the root is compiled; any further one is
            // ignored.
            XElement root = xml.Root.Element("object");
            if (root == null)
            {
                throw new InvalidOperationException("The report names no object.");
            }

            // A fresh Compilation per call, so aliases start at t1 each time and no state carries
            // over between reports.
            var compilation = new Compilation(Session);
            // The root has no parent or relation, an empty relation path and depth 1; ToSql relies
            // on it being the first object added.
            compilation.AddObject(root, null, null, string.Empty, 1);

            sql = compilation.ToSql();
            columnMapping = compilation.Mapping;
        }

        /// <summary>
        /// The state of one compilation: the objects joined so far, the columns selected and the conditions.
        /// </summary>
        private class Compilation
        {
            private readonly XpoSession m_Session;
            /// <summary>
            /// Objects in the order they are added: index plus one gives each alias, and the first
            /// is the FROM source.
            /// </summary>
            private readonly List<SqlObject> m_Objects = new List<SqlObject>();
            /// <summary>
            /// Select expressions, kept in the same order as the entries of Mapping.
            /// </summary>
            private readonly List<string> m_Select = new List<string>();
            /// <summary>
            /// One entry per non-empty filter element, each already in parentheses; ToSql joins
            /// them with AND.
            /// </summary>
            private readonly List<string> m_Where = new List<string>();

            public Compilation(XpoSession session)
            {
                m_Session = session;
                Mapping = new CustomViewColumnMappingCollection();
            }

            public CustomViewColumnMappingCollection Mapping { get; private set; }

            public void AddObject(XElement objectXml, SqlObject parent, ComplianceSearchTypeRelation relation, string relationPath, int queryDepth)
            {
                string name = (string)objectXml.Attribute("name");
                // The type is found by its TypeName, which the object's name attribute must equal.
                ComplianceSearchType searchType = m_Session.EnsureObjectByField<ComplianceSearchType>("TypeName", name);
                // Aliases count up with the list, so with two objects already added this one
                // becomes t3.
                var sqlObject = new SqlObject
                {
                    Alias = "t" + (m_Objects.Count + 1).ToString(CultureInfo.InvariantCulture),
                    SearchType = searchType,
                    Parent = parent,
                    Relation = relation,
                    RelationPath = relationPath,
                    QueryDepth = queryDepth
                };
                // Added before its relations are walked, so its children come after it in the list
                // and their joins can refer to its alias.
                m_Objects.Add(sqlObject);

                foreach (XElement columnXml in objectXml.Elements("column"))
                {
                    ComplianceSearchTypeColumn column = GetColumn(searchType, (string)columnXml.Attribute("name"));
                    // Nested fields are prefixed by the relation path with dots turned into
                    // underscores, so path 'Owner.Site' and column 'Name' give 'Owner_Site_Name';
                    // root columns keep their plain name.
                    string fieldName = relationPath.Length == 0 ? column.ColumnName : relationPath.Replace('.', '_') + "_" + column.ColumnName;
                    // The value comes from the column's SelectSQL but is named by fieldName, which
                    // the mapping's FieldName repeats so results can be read back by it.
                    m_Select.Add(string.Format("[{0}].[{1}] AS [{2}]", sqlObject.Alias, column.SelectSQL, fieldName));
                    // A column that has options SQL defaults to the enum filter, any other to the
                    // text filter.
                    Mapping.Add(new CustomViewColumnMapping
                    {
                        ColumnName = column.ColumnName,
                        FieldName = fieldName,
                        FieldType = GetFieldType(column.DataType),
                        ParentName = name,
                        RelationName = relation == null ? null : relation.RelationName,
                        RelationPath = relationPath,
                        QueryDepth = queryDepth,
                        DefaultFilterType = string.IsNullOrEmpty(column.SelectOptionsSQL) ? EFilterType.TextFilter : EFilterType.PersistentEnumFilter
                    });
                }

                foreach (XElement relationXml in objectXml.Elements("relation"))
                {
                    string relationName = (string)relationXml.Attribute("name");
                    // Single throws when the type has no relation of that name, or more than one.
                    ComplianceSearchTypeRelation childRelation = m_Session.Query<ComplianceSearchTypeRelation>()
                        .Single(rel => rel.FromSearchTypeID == searchType.ComplianceSearchTypeID && rel.RelationName == relationName);
                    foreach (XElement childXml in relationXml.Elements("object"))
                    {
                        // Paths grow by a dot per level, such as 'Owner' and then 'Owner.Site',
                        // and depth grows by one.
                        AddObject(childXml, sqlObject, childRelation, relationPath.Length == 0 ? relationName : relationPath + "." + relationName, queryDepth + 1);
                    }
                }

                // Filters are read after the relations, so every child object already has its
                // alias when a condition names it by relation.
                foreach (XElement filterXml in objectXml.Elements("filter"))
                {
                    // The elements of one filter are ANDed, and any that yields null (an empty
                    // and/or) is left out, so a filter with nothing left adds no condition.
                    string condition = string.Join(" AND ", filterXml.Elements().Select(element => GetCondition(element, sqlObject)).Where(c => c != null));
                    if (condition.Length > 0)
                    {
                        m_Where.Add("(" + condition + ")");
                    }
                }
            }

            public string ToSql()
            {
                var sql = new StringBuilder();
                sql.Append("SELECT ").Append(string.Join(", ", m_Select));
                // The first object added is the report's root, so at least one object must have
                // been added.
                SqlObject root = m_Objects[0];
                sql.AppendFormat(" FROM {0} AS [{1}]", QuoteSource(root.SearchType.SourceSQL), root.Alias);
                // Each later object is left-joined to its parent's alias through its relation's
                // column pair, so root rows with no related row are kept; a parent always comes
                // earlier in the list, so its alias is already defined.
                foreach (SqlObject joined in m_Objects.Skip(1))
                {
                    sql.AppendFormat(" LEFT OUTER JOIN {0} AS [{1}] ON [{1}].[{2}] = [{3}].[{4}]",
                        QuoteSource(joined.SearchType.SourceSQL), joined.Alias, joined.Relation.ToColumnSQL, joined.Parent.Alias, joined.Relation.FromColumnSQL);
                }
                // The filters of every object are combined with AND.
                if (m_Where.Count > 0)
                {
                    sql.Append(" WHERE ").Append(string.Join(" AND ", m_Where));
                }
                return sql.ToString();
            }

            private string GetCondition(XElement element, SqlObject current)
            {
                // 'and' and 'or' recurse over their children; any element name other than these
                // and 'condition' throws NotSupportedException.
                switch (element.Name.LocalName)
                {
                    case "and":
                    case "or":
                        {
                            List<string> parts = element.Elements().Select(child => GetCondition(child, current)).Where(c => c != null).ToList();
                            // A group whose children all give null gives null itself, so empty
                            // groups drop out of the statement.
                            return parts.Count == 0 ? null : "(" + string.Join(element.Name.LocalName == "and" ? " AND " : " OR ", parts) + ")";
                        }
                    case "condition":
                        return GetSimpleCondition(element, current);
                    default:
                        throw new NotSupportedException(element.Name.LocalName);
                }
            }

            private string GetSimpleCondition(XElement condition, SqlObject current)
            {
                string relation = (string)condition.Attribute("relation") ?? string.Empty;
                // An empty relation means the current object; otherwise a direct child joined by
                // that relation name is preferred, and failing that the one object whose full
                // relation path equals the text (Single throws if there is none or more than one).
                SqlObject target = relation.Length == 0
                    ? current
                    : m_Objects.FirstOrDefault(obj => obj.Parent == current && obj.Relation.RelationName == relation)
                      ?? m_Objects.Single(obj => obj.RelationPath == relation);
                ComplianceSearchTypeColumn column = GetColumn(target.SearchType, (string)condition.Attribute("column"));
                string field = string.Format("[{0}].[{1}]", target.Alias, column.SelectSQL);
                string value = (string)condition.Attribute("value") ?? string.Empty;
                // The operation text must name a FilterConditionOperation member; Enum.Parse
                // throws on any other text and on a missing attribute.
                var operation = (FilterConditionOperation)Enum.Parse(typeof(FilterConditionOperation), (string)condition.Attribute("operation"));
                switch (operation)
                {
                    case FilterConditionOperation.equals:
                        return field + " = " + Literal(value, column.DataType);
                    case FilterConditionOperation.notEquals:
                        // The negative tests also keep NULL fields, which '<>' or 'NOT LIKE' alone
                        // would drop in SQL.
                        return "(" + field + " <> " + Literal(value, column.DataType) + " OR " + field + " IS NULL)";
                    case FilterConditionOperation.greaterThan:
                        return field + " > " + Literal(value, column.DataType);
                    case FilterConditionOperation.greaterThanOrEqual:
                        return field + " >= " + Literal(value, column.DataType);
                    case FilterConditionOperation.lessThan:
                        return field + " < " + Literal(value, column.DataType);
                    case FilterConditionOperation.lessThanOrEqual:
                        return field + " <= " + Literal(value, column.DataType);
                    case FilterConditionOperation.beginsWith:
                        // beginsWith adds % after the escaped value, and endsWith adds it before.
                        return field + " LIKE " + Text(QueryEscape.EscapeLikeString(value, false, true) + "%");
                    case FilterConditionOperation.endsWith:
                        return field + " LIKE " + Text("%" + QueryEscape.EscapeLikeString(value, false, true));
                    case FilterConditionOperation.contains:
                        return field + " LIKE " + Text(QueryEscape.EscapeLikeString(value, true, true));
                    case FilterConditionOperation.notContains:
                        return "(" + field + " NOT LIKE " + Text(QueryEscape.EscapeLikeString(value, true, true)) + " OR " + field + " IS NULL)";
                    case FilterConditionOperation.endsWithNC:
                        // The NC variants use the value itself as the LIKE pattern, unescaped, so
                        // any wildcards in it stay in effect.
                        return field + " LIKE " + Text(value);
                    case FilterConditionOperation.notEndsWithNC:
                        return "(" + field + " NOT LIKE " + Text(value) + " OR " + field + " IS NULL)";
                    case FilterConditionOperation.containedIn:
                        {
                            List<string> values = Values(value);
                            // An empty list matches no row and its negation every row, since 'IN
                            // ()' is not valid T-SQL.
                            return values.Count == 0 ? "1 = 0" : field + " IN (" + string.Join(", ", values.Select(v => Literal(v, column.DataType))) + ")";
                        }
                    case FilterConditionOperation.notContainedIn:
                        {
                            List<string> values = Values(value);
                            return values.Count == 0 ? "1 = 1" : "(" + field + " NOT IN (" + string.Join(", ", values.Select(v => Literal(v, column.DataType))) + ") OR " + field + " IS NULL)";
                        }
                    case FilterConditionOperation.isNonTrue:
                        // For nvarchar columns empty text counts as absent, so isNonTrue matches
                        // null or empty and isNonFalse the rest; other types test NULL alone.
                        return column.DataType == "nvarchar" ? "(" + field + " IS NULL OR " + field + " = N'')" : field + " IS NULL";
                    case FilterConditionOperation.isNonFalse:
                        return column.DataType == "nvarchar" ? "(" + field + " IS NOT NULL AND " + field + " <> N'')" : field + " IS NOT NULL";
                    case FilterConditionOperation.between:
                    case FilterConditionOperation.notBetween:
                        {
                            // The first two values are the bounds, inclusive as BETWEEN is; fewer
                            // than two throws, and more are ignored. notBetween wraps the same
                            // test in NOT, so NULL fields match neither.
                            List<string> bounds = Values(value);
                            string between = field + " BETWEEN " + Literal(bounds[0], column.DataType) + " AND " + Literal(bounds[1], column.DataType);
                            return operation == FilterConditionOperation.between ? between : "NOT (" + between + ")";
                        }
                    default:
                        throw new NotSupportedException(operation.ToString());
                }
            }

            private ComplianceSearchTypeColumn GetColumn(ComplianceSearchType searchType, string columnName)
            {
                // Single throws unless exactly one column of the type has that name.
                return m_Session.Query<ComplianceSearchTypeColumn>()
                    .Single(col => col.ComplianceSearchTypeID == searchType.ComplianceSearchTypeID && col.ColumnName == columnName);
            }

            private static List<string> Values(string json)
            {
                // The value is a JSON array of strings, such as ["a","b"]; the JSON text null
                // gives an empty list.
                return JsonConvert.DeserializeObject<List<string>>(json) ?? new List<string>();
            }

            private static string Text(string value)
            {
                // Single quotes are doubled and N marks Unicode text, so it's becomes N'it''s'.
                return "N'" + value.Replace("'", "''") + "'";
            }

            private static string Literal(string value, string dataType)
            {
                switch (dataType)
                {
                    case "int":
                    case "decimal":
                        // int and decimal columns are both parsed as decimal with the invariant
                        // culture, so '1.50' stays 1.50 whatever the server's culture.
                        return decimal.Parse(value, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
                    case "bit":
                        // bool.Parse takes true or false in any case and throws on anything else,
                        // such as 1.
                        return bool.Parse(value) ? "1" : "0";
                    case "datetime":
                        // Times are written as quoted ISO text to the second, and any fraction of
                        // a second is dropped.
                        return "'" + DateTime.Parse(value, CultureInfo.InvariantCulture).ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture) + "'";
                    default:
                        // Every other data type, known or not, is quoted as text.
                        return Text(value);
                }
            }

            private static Type GetFieldType(string dataType)
            {
                // Value types are nullable because left-joined or empty fields come back as NULL;
                // unknown types are read as string.
                switch (dataType)
                {
                    case "int":
                        return typeof(int?);
                    case "decimal":
                        return typeof(decimal?);
                    case "bit":
                        return typeof(bool?);
                    case "datetime":
                        return typeof(DateTime?);
                    default:
                        return typeof(string);
                }
            }

            private static string QuoteSource(string source)
            {
                // Each dotted part is bracketed after its own brackets are stripped, so
                // dbo.Computers and [dbo].[Computers] both give [dbo].[Computers].
                return string.Join(".", source.Split('.').Select(part => "[" + part.Trim('[', ']') + "]"));
            }
        }

        /// <summary>
        /// An object of the report as the statement joins it.
        /// </summary>
        private class SqlObject
        {
            public string Alias { get; set; }

            public ComplianceSearchType SearchType { get; set; }

            /// <summary>
            /// Null for the root; ToSql joins every other object to this object's alias.
            /// </summary>
            public SqlObject Parent { get; set; }

            /// <summary>
            /// Null for the root; gives the join columns and the name that conditions use to find
            /// children.
            /// </summary>
            public ComplianceSearchTypeRelation Relation { get; set; }

            /// <summary>
            /// The dotted relation names from the root, empty for the root; also the prefix of
            /// field names and the fallback key for conditions.
            /// </summary>
            public string RelationPath { get; set; }

            public int QueryDepth { get; set; }
        }
    }
}
