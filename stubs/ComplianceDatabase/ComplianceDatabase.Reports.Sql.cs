// Stand-in for the product's SQL Server compliance database (part of the database stand-in in
// stubs/ComplianceDatabase): the T-SQL SELECT statements over the database's tables that a report, its
// snapshot and the drop-down of a report column run (SELECT [DISTINCT] [TOP (n|@P)] columns | * FROM
// dbo.Table or [dbo].[Table] [[AS] alias], LEFT OUTER or INNER JOINs ON conditions, WHERE with AND, OR, NOT,
// comparisons, LIKE, IN, IS NULL and BETWEEN, ORDER BY columns [ASC|DESC]), computed over the stored rows
// with SQL's rules for NULL; TOP with a negative limit reads all rows.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using GalveTix.Compliance.Database.API;
using GalveTix.Database.Xpo;
using Welrotec.StandIns;

namespace GalveTix.Compliance.Database.Impl.API
{
    public static partial class ComplianceDatabase
    {
        /// <summary>
        /// The statements over the tables: a SELECT whose source is a table of the dbo schema, not a table function;
        /// the pattern matches the whole statement.
        /// </summary>
        private const string c_TableSelectPattern = @"^\s*SELECT\s.*?\sFROM\s+(?:dbo|\[dbo\])\.(?:\[\w+\]|\w+\b)(?!\s*\().*$";

        /// <summary>
        /// Runs a SELECT statement over the tables and gives its rows.
        /// </summary>
        internal static DataTable SelectFromTables(XpoSession session, string sql, IDictionary<string, object> parameters)
        {
            return new SqlSelect(session, sql, parameters).Run();
        }

        /// <summary>
        /// The pattern of a T-SQL LIKE, ignoring case: % any text, _ one character, [x] the character x or a set.
        /// </summary>
        internal static Regex LikePattern(string pattern)
        {
            var regex = new StringBuilder("^");
            for (int i = 0; i < pattern.Length; i++)
            {
                char c = pattern[i];
                if (c == '%')
                {
                    regex.Append(".*");
                }
                else if (c == '_')
                {
                    regex.Append('.');
                }
                else if (c == '[' && pattern.IndexOf(']', i + 1) > i + 1)
                {
                    int close = pattern.IndexOf(']', i + 2);
                    string set = pattern.Substring(i + 1, close - i - 1);
                    regex.Append(set.Length == 1 ? Regex.Escape(set) : "[" + set.Replace("\\", "\\\\") + "]");
                    i = close;
                }
                else
                {
                    regex.Append(Regex.Escape(c.ToString()));
                }
            }
            // Case is always ignored here, whatever the column's collation; SQL Server follows the
            // collation, so under a case-sensitive collation it would reject a match that this
            // stub accepts.
            return new Regex(regex.Append('$').ToString(), RegexOptions.IgnoreCase | RegexOptions.Singleline);
        }

        /// <summary>
        /// One SELECT statement: its tokens, parsed and run as they are read.
        /// </summary>
        private class SqlSelect : TokenReader
        {
            private static readonly Regex s_Token = new Regex(@"\s*(?:(?<str>N?'(?:[^']|'')*')|(?<id>\[[^\]]+\])|(?<num>-?\d+(?:\.\d+)?)|(?<par>@\w+)|(?<word>[A-Za-z_]\w*)|(?<sym><>|<=|>=|!=|[(),.=<>*]))", RegexOptions.Compiled);

            /// <summary>
            /// The words that may follow a source, which therefore are not its alias.
            /// </summary>
            private static readonly string[] s_Keywords = { "WHERE", "ORDER", "LEFT", "INNER", "JOIN", "ON" };

            private readonly XpoSession m_Session;
            private readonly IDictionary<string, object> m_Parameters;
            private readonly List<KeyValuePair<string, Type>> m_Sources = new List<KeyValuePair<string, Type>>();

            public SqlSelect(XpoSession session, string sql, IDictionary<string, object> parameters)
                : base(sql, sql.TrimEnd(' ', ';', '\r', '\n', '\t'), s_Token, new[] { "str", "id", "num", "par", "word", "sym" })
            {
                m_Session = session;
                m_Parameters = parameters ?? new Dictionary<string, object>();
            }

            public DataTable Run()
            {
                Expect("SELECT");
                bool distinct = Accept("DISTINCT");
                int top = -1;
                if (Accept("TOP"))
                {
                    Expect("(");
                    // Here a negative limit is taken as no limit. SQL Server rejects a negative
                    // TOP value with an error.
                    top = Convert.ToInt32(ReadAt(Position, null), CultureInfo.InvariantCulture);
                    Expect(")");
                }
                int selectStart = Position;
                SkipTo("FROM");
                int selectEnd = Position;

                Expect("FROM");
                List<Dictionary<string, object>> rows = ReadSource().Select(row => row).ToList();
                while (IsWord("LEFT") || IsWord("INNER") || IsWord("JOIN"))
                {
                    bool left = Accept("LEFT");
                    Accept("OUTER");
                    Accept("INNER");
                    Expect("JOIN");
                    List<Dictionary<string, object>> joined = ReadSource();
                    string alias = m_Sources.Last().Key;
                    Expect("ON");
                    int on = Position;
                    var result = new List<Dictionary<string, object>>();
                    foreach (Dictionary<string, object> row in rows)
                    {
                        bool matched = false;
                        foreach (Dictionary<string, object> right in joined)
                        {
                            var combined = new Dictionary<string, object>(row, StringComparer.OrdinalIgnoreCase);
                            combined[alias] = right[alias];
                            Position = on;
                            if (ReadCondition(combined) == true)
                            {
                                result.Add(combined);
                                matched = true;
                            }
                        }
                        if (!matched && left)
                        {
                            var combined = new Dictionary<string, object>(row, StringComparer.OrdinalIgnoreCase);
                            combined[alias] = null;
                            result.Add(combined);
                        }
                    }
                    Position = on;
                    ReadCondition(new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase));
                    rows = result;
                }

                if (Accept("WHERE"))
                {
                    int where = Position;
                    rows = rows.Where(row =>
                    {
                        Position = where;
                        return ReadCondition(row) == true;
                    }).ToList();
                    Position = where;
                    ReadCondition(null);
                }
                if (Accept("ORDER"))
                {
                    // Each key's position and whether it is descending; the keys read for each row, nulls first.
                    Expect("BY");
                    var order = new List<KeyValuePair<int, bool>>();
                    do
                    {
                        int key = Position;
                        ReadAt(key, null);
                        bool descending = Accept("DESC");
                        if (!descending)
                        {
                            Accept("ASC");
                        }
                        order.Add(new KeyValuePair<int, bool>(key, descending));
                    }
                    while (Accept(","));
                    int orderEnd = Position;
                    rows = rows.Select(row => new KeyValuePair<Dictionary<string, object>, object[]>(row, order.Select(o => ReadAt(o.Key, row)).ToArray()))
                        .OrderBy(row => row.Value, Comparer<object[]>.Create((x, y) =>
                        {
                            for (int i = 0; i < order.Count; i++)
                            {
                                int comparison = x[i] == null || y[i] == null ? (x[i] == null ? 0 : 1) - (y[i] == null ? 0 : 1) : Compare(x[i], y[i]);
                                if (comparison != 0)
                                {
                                    return order[i].Value ? -comparison : comparison;
                                }
                            }
                            return 0;
                        }))
                        .Select(row => row.Key)
                        .ToList();
                    Position = orderEnd;
                }
                if (!AtEnd)
                {
                    throw new NotSupportedException(Text);
                }

                // The selected columns, read for each row.
                var table = new DataTable();
                int end = Position;
                Position = selectStart;
                var items = new List<Func<Dictionary<string, object>, object>>();
                while (Position < selectEnd)
                {
                    if (Accept("*"))
                    {
                        // Every column of the sources: the properties of their classes that a row keeps.
                        foreach (KeyValuePair<string, Type> source in m_Sources)
                        {
                            foreach (PropertyInfo property in source.Value.GetProperties().Where(p => p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0
                                && p.DeclaringType != typeof(GalveTix.Database.API.DatabaseObject)))
                            {
                                table.Columns.Add(property.Name, Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType);
                                string alias = source.Key;
                                items.Add(row => ColumnValue(row, alias, property));
                            }
                        }
                    }
                    else
                    {
                        int itemStart = Position;
                        Type type;
                        string name;
                        ReadOperand(null, out type, out name);
                        if (Accept("AS"))
                        {
                            name = Next().Value.Trim('[', ']');
                        }
                        table.Columns.Add(name, type == null ? typeof(string) : Nullable.GetUnderlyingType(type) ?? type);
                        items.Add(row => ReadAt(itemStart, row));
                    }
                    Accept(",");
                }
                var seen = new HashSet<string>();
                foreach (Dictionary<string, object> row in rows)
                {
                    if (table.Rows.Count == top)
                    {
                        break;
                    }
                    object[] values = items.Select(item => item(row) ?? DBNull.Value).ToArray();
                    // Values are compared here as their invariant text joined together, so two
                    // rows count as the same whenever that text matches. A NULL converts to an
                    // empty string, so a NULL and '' are merged, and decimals of equal value but
                    // different scale, such as 1.0 and 1.00, are kept apart. SQL Server compares
                    // by value and keeps NULL apart from ''.
                    if (!distinct || seen.Add(string.Join("\u0001", values.Select(v => Convert.ToString(v, CultureInfo.InvariantCulture)))))
                    {
                        table.Rows.Add(values);
                    }
                }
                Position = end;
                return table;
            }

            /// <summary>
            /// The rows of a source table, each by the source's alias.
            /// </summary>
            private List<Dictionary<string, object>> ReadSource()
            {
                string schema = Next().Value.Trim('[', ']');
                Expect(".");
                string tableName = Next().Value.Trim('[', ']');
                if (!string.Equals(schema, "dbo", StringComparison.OrdinalIgnoreCase))
                {
                    throw new NotSupportedException(Text);
                }
                Type entityType = typeof(IComplianceDatabaseLayer).Assembly.GetType("GalveTix.Compliance.Database.API." + tableName, false, true);
                if (entityType == null || !typeof(GalveTix.Database.API.DatabaseObject).IsAssignableFrom(entityType))
                {
                    throw new NotSupportedException("dbo." + tableName);
                }
                string alias = Accept("AS") || (!AtEnd && s_Keywords.All(keyword => !IsWord(keyword))) ? Next().Value.Trim('[', ']') : tableName;
                m_Sources.Add(new KeyValuePair<string, Type>(alias, entityType));
                return m_Session.Query(entityType).Cast<object>().ToList()
                    .Select(entity => new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase) { { alias, entity } })
                    .ToList();
            }

            /// <summary>
            /// Reads a condition (OR of ANDs of predicates); evaluated where a row is given: true, false or unknown (null).
            /// </summary>
            private bool? ReadCondition(Dictionary<string, object> row)
            {
                bool? result = ReadAnd(row);
                while (Accept("OR"))
                {
                    bool? right = ReadAnd(row);
                    result = result == true || right == true ? true : result == false && right == false ? (bool?)false : null;
                }
                return result;
            }

            private bool? ReadAnd(Dictionary<string, object> row)
            {
                bool? result = ReadNot(row);
                while (Accept("AND"))
                {
                    bool? right = ReadNot(row);
                    result = result == false || right == false ? false : result == true && right == true ? (bool?)true : null;
                }
                return result;
            }

            private bool? ReadNot(Dictionary<string, object> row)
            {
                if (Accept("NOT"))
                {
                    bool? operand = ReadNot(row);
                    return operand.HasValue ? !operand.Value : (bool?)null;
                }
                return ReadPredicate(row);
            }

            private bool? ReadPredicate(Dictionary<string, object> row)
            {
                if (Accept("("))
                {
                    bool? inner = ReadCondition(row);
                    Expect(")");
                    return inner;
                }
                Type type;
                string name;
                object left = ReadOperand(row, out type, out name);
                if (Accept("IS"))
                {
                    bool not = Accept("NOT");
                    Expect("NULL");
                    return (left == null) != not;
                }
                bool negate = Accept("NOT");
                bool? result;
                if (Accept("LIKE"))
                {
                    object pattern = ReadOperand(row, out type, out name);
                    result = left == null || pattern == null ? (bool?)null : LikePattern(Convert.ToString(pattern, CultureInfo.InvariantCulture)).IsMatch(Convert.ToString(left, CultureInfo.InvariantCulture));
                }
                else if (Accept("IN"))
                {
                    Expect("(");
                    var values = new List<object>();
                    do
                    {
                        values.Add(ReadOperand(row, out type, out name));
                    }
                    while (Accept(","));
                    Expect(")");
                    result = left == null ? (bool?)null : values.Any(v => v != null && Compare(left, v) == 0) ? true : values.Any(v => v == null) ? (bool?)null : false;
                }
                else if (Accept("BETWEEN"))
                {
                    object low = ReadOperand(row, out type, out name);
                    Expect("AND");
                    object high = ReadOperand(row, out type, out name);
                    result = left == null || low == null || high == null ? (bool?)null : Compare(left, low) >= 0 && Compare(left, high) <= 0;
                }
                else
                {
                    if (negate)
                    {
                        throw new NotSupportedException(Text);
                    }
                    string op = Next().Value;
                    object right = ReadOperand(row, out type, out name);
                    if (left == null || right == null)
                    {
                        return null;
                    }
                    int comparison = Compare(left, right);
                    switch (op)
                    {
                        case "=": return comparison == 0;
                        case "<>":
                        case "!=": return comparison != 0;
                        case "<": return comparison < 0;
                        case "<=": return comparison <= 0;
                        case ">": return comparison > 0;
                        case ">=": return comparison >= 0;
                        default: throw new NotSupportedException(Text);
                    }
                }
                return negate && result.HasValue ? !result.Value : result;
            }

            /// <summary>
            /// Reads a column, a literal, NULL or a parameter; gives its value where a row is given, and the column's type and name.
            /// </summary>
            private object ReadOperand(Dictionary<string, object> row, out Type type, out string name)
            {
                KeyValuePair<string, string> token = Next();
                type = null;
                name = null;
                switch (token.Key)
                {
                    case "str":
                        type = typeof(string);
                        string text = token.Value.StartsWith("N") ? token.Value.Substring(1) : token.Value;
                        return text.Substring(1, text.Length - 2).Replace("''", "'");
                    case "num":
                        // Every number literal is typed decimal here, and so is a selected column
                        // made from one. SQL Server types a literal with no decimal point, such as
                        // 5, as int.
                        type = typeof(decimal);
                        return decimal.Parse(token.Value, CultureInfo.InvariantCulture);
                    case "par":
                        object value;
                        if (!m_Parameters.TryGetValue(token.Value, out value) && !m_Parameters.TryGetValue(token.Value.Substring(1), out value))
                        {
                            // The message is SQL Server's, but the exception is an
                            // InvalidOperationException. SQL Server reports this as error 137,
                            // which reaches ADO.NET as a SqlException.
                            throw new InvalidOperationException(string.Format("Must declare the scalar variable \"{0}\".", token.Value));
                        }
                        value = value == DBNull.Value ? null : value;
                        type = value == null ? typeof(string) : value.GetType();
                        return value;
                    case "word":
                        if (string.Equals(token.Value, "NULL", StringComparison.OrdinalIgnoreCase))
                        {
                            return null;
                        }
                        goto case "id";
                    case "id":
                        string alias = null;
                        string column = token.Value.Trim('[', ']');
                        if (Accept("."))
                        {
                            alias = column;
                            column = Next().Value.Trim('[', ']');
                        }
                        KeyValuePair<string, Type> source = alias == null ? m_Sources[0] : m_Sources.Single(s => string.Equals(s.Key, alias, StringComparison.OrdinalIgnoreCase));
                        PropertyInfo property = source.Value.GetProperty(column, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                        if (property == null)
                        {
                            throw new NotSupportedException(source.Value.Name + "." + column);
                        }
                        type = property.PropertyType;
                        name = property.Name;
                        return ColumnValue(row, source.Key, property);
                    default:
                        throw new NotSupportedException(Text);
                }
            }

            /// <summary>
            /// Reads the operand at the position; gives its value where a row is given.
            /// </summary>
            private object ReadAt(int position, Dictionary<string, object> row)
            {
                Position = position;
                Type type;
                string name;
                return ReadOperand(row, out type, out name);
            }

            /// <summary>
            /// The value of a column of a source in the row: null where no row is given or the source has none (an outer join's).
            /// </summary>
            private static object ColumnValue(Dictionary<string, object> row, string alias, PropertyInfo property)
            {
                object entity = null;
                if (row != null)
                {
                    row.TryGetValue(alias, out entity);
                }
                return entity == null ? null : property.GetValue(entity);
            }

            private static int Compare(object left, object right)
            {
                if (left is DateTime || right is DateTime)
                {
                    return Convert.ToDateTime(left, CultureInfo.InvariantCulture).CompareTo(Convert.ToDateTime(right, CultureInfo.InvariantCulture));
                }
                if (IsNumber(left) || IsNumber(right))
                {
                    return ToNumber(left).CompareTo(ToNumber(right));
                }
                // Text here is compared exactly apart from case, so 'a' and 'a ' differ. SQL
                // Server ignores trailing spaces when it compares strings with = or <>, so there
                // the two are equal.
                return string.Compare(Convert.ToString(left, CultureInfo.InvariantCulture), Convert.ToString(right, CultureInfo.InvariantCulture), StringComparison.OrdinalIgnoreCase);
            }

            private static bool IsNumber(object value)
            {
                return value is int || value is long || value is short || value is byte || value is decimal || value is double || value is float || value is bool || value is Enum;
            }

            private static decimal ToNumber(object value)
            {
                return value is bool ? ((bool)value ? 1m : 0m) : value is Enum ? Convert.ToInt64(value) : Convert.ToDecimal(value, CultureInfo.InvariantCulture);
            }
        }
    }
}
