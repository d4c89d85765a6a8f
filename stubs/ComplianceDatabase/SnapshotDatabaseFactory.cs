// Stand-in for the product's SQL Server snapshot database, in which query snapshots keep their rows
// (beside the compliance database stand-in in stubs/ComplianceDatabase), and for the sessions to the
// source databases that report queries run on. The snapshot database is a store of its own in the XPO
// replacement's Session, as process-wide as the compliance database's: each snapshot table holds the rows
// of its class. Its T-SQL statements (sys.tables, DROP TABLE, TRUNCATE TABLE, DB_NAME()) and the tables'
// extended properties are computed from the tables it holds. The live source database is the compliance
// database's store; no other source database stands in here.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using DevExpress.Xpo.DB;
using GalveTix.Database.Xpo;
using Welrotec.Web.Core;

namespace GalveTix.Compliance.Database.Impl
{
    public static class SnapshotDatabaseFactory
    {
        /// <summary>
        /// The name of the snapshot database.
        /// </summary>
        public const string DatabaseName = "FNMPSnapshots";

        /// <summary>
        /// A session on the snapshot database.
        /// </summary>
        public static ISnapshotDatabaseSession Create()
        {
            API.ComplianceDatabase.EnsureCreated();
            return new DatabaseSession(new SnapshotXpoSession());
        }

        /// <summary>
        /// A session on the source database of the connection string: the compliance database for its own
        /// connection string; another database throws, naming its connection string.
        /// </summary>
        public static IPartitionedDatabaseSession CreateSource(string connectionString)
        {
            if (connectionString != DatabaseConnectionHelper.GetConnectionString())
            {
                throw new NotSupportedException("Source database: " + connectionString);
            }
            API.ComplianceDatabase.EnsureCreated();
            return new DatabaseSession(new XpoSession());
        }

        /// <summary>
        /// A session on the snapshot database or on a source database, which it disposes with itself.
        /// </summary>
        private sealed class DatabaseSession : ISnapshotDatabaseSession, IPartitionedDatabaseSession, IDisposable
        {
            public DatabaseSession(XpoSession session)
            {
                Session = session;
            }

            public XpoSession Session { get; private set; }

            public void Dispose()
            {
                Session.Dispose();
            }
        }

        /// <summary>
        /// A snapshot table: the class of its rows, when its schema last changed, and its extended properties.
        /// </summary>
        private sealed class SnapshotTable
        {
            public Type ClassType { get; set; }

            public DateTime ModifyDate { get; set; }

            public Dictionary<string, object> ExtendedProperties { get; } = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>
        /// A session on the snapshot database.
        /// </summary>
        private sealed class SnapshotXpoSession : XpoSession
        {
            private static readonly Dictionary<string, SnapshotTable> s_Tables = new Dictionary<string, SnapshotTable>(StringComparer.OrdinalIgnoreCase);

            public SnapshotXpoSession()
                : base(DatabaseName)
            {
            }

            public override void CreateTable(Type classType)
            {
                base.CreateTable(classType);
                string name = GetClassInfo(classType).TableName;
                lock (s_Tables)
                {
                    if (s_Tables.ContainsKey(name))
                    {
                        throw new InvalidOperationException(string.Format("There is already an object named '{0}' in the database.", name));
                    }
                    s_Tables[name] = new SnapshotTable { ClassType = classType, ModifyDate = DateTime.Now };
                }
            }

            protected override Type GetTableClass(string tableName)
            {
                SnapshotTable table = FindTable(tableName);
                return table == null ? null : table.ClassType;
            }

            /// <summary>
            /// The rows of a snapshot table; a class whose table does not exist throws, naming it.
            /// </summary>
            public override IQueryable<T> Query<T>()
            {
                EnsureTable(GetClassInfo(typeof(T)).TableName);
                return base.Query<T>();
            }

            /// <summary>
            /// <c>SELECT name FROM sys.tables WHERE name LIKE @P [AND modify_date &lt; DATEADD(s, -N, GETDATE())]</c>:
            /// the names of the tables that match the pattern and, where asked, whose schema changed before then.
            /// </summary>
            public override SelectedData ExecuteQuery(string sql, string[] parameterNames, object[] parameterValues)
            {
                Match match = Regex.Match(sql, @"^\s*SELECT\s+name\s+FROM\s+sys\.tables(?:\s+WITH\s*\(\s*NOLOCK\s*\))?\s+WHERE\s+name\s+LIKE\s+@(\w+)(?:\s+AND\s+modify_date\s*<\s*DATEADD\(\s*s\s*,\s*(-?\d+)\s*,\s*GETDATE\(\)\s*\))?\s*;?\s*$", RegexOptions.IgnoreCase);
                if (!match.Success)
                {
                    // Any other query throws NotSupportedException in this stub, where SQL Server
                    // would run it. Only the sys.tables name lookup above, with an optional
                    // modify_date cut-off, is understood.
                    throw new NotSupportedException(sql.Trim());
                }
                string pattern = (string)parameterValues[Array.IndexOf(parameterNames, match.Groups[1].Value)];
                DateTime? before = match.Groups[2].Success ? DateTime.Now.AddSeconds(int.Parse(match.Groups[2].Value)) : (DateTime?)null;
                Regex like = API.ComplianceDatabase.LikePattern(pattern);
                List<string> names;
                lock (s_Tables)
                {
                    names = s_Tables.Where(t => like.IsMatch(t.Key) && (before == null || t.Value.ModifyDate < before)).Select(t => t.Key).OrderBy(n => n).ToList();
                }
                return new SelectedData(new SelectStatementResult(names.Select(n => new SelectStatementResultRow(new object[] { n }))));
            }

            /// <summary>
            /// <c>DROP TABLE [name]</c> deletes the table and its rows; <c>TRUNCATE TABLE [name]</c> deletes its rows.
            /// Returns the number of rows deleted.
            /// </summary>
            public override int ExecuteNonQuery(string sql)
            {
                Match match = Regex.Match(sql, @"^\s*(DROP|TRUNCATE)\s+TABLE\s+\[((?:[^\]]|\]\])+)\]\s*;?\s*$", RegexOptions.IgnoreCase);
                if (!match.Success)
                {
                    // Only DROP TABLE and TRUNCATE TABLE on one bracketed name are understood
                    // here. Any other statement throws NotSupportedException, where SQL Server
                    // would run it.
                    throw new NotSupportedException(sql.Trim());
                }
                string name = match.Groups[2].Value.Replace("]]", "]");
                SnapshotTable table = EnsureTable(name);
                var rows = base.Query(table.ClassType).Cast<object>().ToList();
                foreach (object row in rows)
                {
                    Delete(row);
                }
                if (match.Groups[1].Value.Equals("DROP", StringComparison.OrdinalIgnoreCase))
                {
                    lock (s_Tables)
                    {
                        s_Tables.Remove(name);
                    }
                }
                return rows.Count;
            }

            /// <summary>
            /// <c>SELECT DB_NAME()</c>: the name of the snapshot database.
            /// </summary>
            public override object ExecuteScalar(string sql)
            {
                if (Regex.IsMatch(sql, @"^\s*SELECT\s+DB_NAME\(\s*\)\s*;?\s*$", RegexOptions.IgnoreCase))
                {
                    return DatabaseName;
                }
                return base.ExecuteScalar(sql);
            }

            /// <summary>
            /// The value of an extended property of a table; the type's default where the table has no such property.
            /// </summary>
            public override T GetExtentedProperty<T>(string tableName, string propertyName)
            {
                SnapshotTable table = EnsureTable(tableName);
                object value;
                lock (s_Tables)
                {
                    table.ExtendedProperties.TryGetValue(propertyName, out value);
                }
                return value == null ? default(T) : (T)value;
            }

            public override void SetExtendedProperty(string tableName, string propertyName, object value)
            {
                SnapshotTable table = EnsureTable(tableName);
                lock (s_Tables)
                {
                    table.ExtendedProperties[propertyName] = value;
                }
            }

            private static SnapshotTable FindTable(string name)
            {
                lock (s_Tables)
                {
                    SnapshotTable table;
                    return s_Tables.TryGetValue(name, out table) ? table : null;
                }
            }

            private static SnapshotTable EnsureTable(string name)
            {
                SnapshotTable table = FindTable(name);
                if (table == null)
                {
                    throw new InvalidOperationException(string.Format("Invalid object name '{0}'.", name));
                }
                return table;
            }
        }
    }
}
