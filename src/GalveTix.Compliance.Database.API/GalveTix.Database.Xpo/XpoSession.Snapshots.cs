using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using DevExpress.Xpo;
using DevExpress.Xpo.DB;
using DevExpress.Xpo.Metadata;

namespace GalveTix.Database.Xpo
{
    /// <summary>
    /// What a session does besides reading the compliance database's tables and views: the bulk saves, table locks,
    /// T-SQL statements and extended properties of the tables that query snapshots keep their rows in.
    /// </summary>
    public partial class XpoSession
    {
        private static readonly List<KeyValuePair<Regex, Func<XpoSession, Match, IDictionary<string, object>, DataTable>>> s_Statements = new List<KeyValuePair<Regex, Func<XpoSession, Match, IDictionary<string, object>, DataTable>>>();

        private readonly List<object> m_ToUpdate = new List<object>();

        /// <summary>
        /// A session on another database than the compliance database, by its name (such as the snapshot database): the
        /// sessions on a database of the same name share its rows.
        /// </summary>
        protected XpoSession(string database)
            : base(database)
        {
        }

        /// <summary>
        /// Registers a T-SQL statement that reads rows (<see cref="GetReaderFromSql"/>): a statement that the pattern
        /// matches is answered by the function, from the match and the statement's parameters.
        /// </summary>
        public static void RegisterStatement(string pattern, Func<XpoSession, Match, IDictionary<string, object>, DataTable> statement)
        {
            lock (s_Statements)
            {
                s_Statements.Add(new KeyValuePair<Regex, Func<XpoSession, Match, IDictionary<string, object>, DataTable>>(
                    new Regex(pattern, RegexOptions.IgnoreCase | RegexOptions.Singleline), statement));
            }
        }

        /// <summary>
        /// The rows of a registered T-SQL statement that the text matches, or null where none does.
        /// </summary>
        private IDataReader ReadStatement(string sql, IDictionary<string, object> parameters)
        {
            List<KeyValuePair<Regex, Func<XpoSession, Match, IDictionary<string, object>, DataTable>>> statements;
            lock (s_Statements)
            {
                statements = s_Statements.ToList();
            }
            foreach (var statement in statements)
            {
                Match match = statement.Key.Match(sql);
                if (match.Success)
                {
                    return statement.Value(this, match, parameters ?? new Dictionary<string, object>()).CreateDataReader();
                }
            }
            return null;
        }

        /// <summary>
        /// Runs a T-SQL statement and reads its rows, asynchronously, as <see cref="GetReaderFromSql"/> does.
        /// </summary>
        public Task<IDataReader> GetReaderFromSqlAsync(string sql, CancellationToken cancel, IDictionary<string, object> parameters)
        {
            cancel.ThrowIfCancellationRequested();
            return Task.FromResult(GetReaderFromSql(sql, parameters));
        }

        /// <summary>
        /// Runs a T-SQL statement that selects rows, with the values of its parameters. The compliance database answers
        /// none of these: a database that does overrides this.
        /// </summary>
        public virtual SelectedData ExecuteQuery(string sql, string[] parameterNames, object[] parameterValues)
        {
            throw new NotSupportedException(sql.Trim());
        }

        /// <summary>
        /// Runs a T-SQL statement that changes the database, returning the number of rows that it changed. The
        /// compliance database answers none of these: a database that does overrides this.
        /// </summary>
        public virtual int ExecuteNonQuery(string sql)
        {
            throw new NotSupportedException(sql.Trim());
        }

        /// <summary>
        /// Runs a T-SQL statement that selects one value, <c>SELECT dbo.F()</c>.
        /// </summary>
        public virtual object ExecuteScalar(string sql)
        {
            return ExecuteScalar(sql, new string[0], new object[0]);
        }

        /// <summary>
        /// Creates the table of the class. The compliance database's store keeps rows by class, so its tables exist
        /// with their classes.
        /// </summary>
        public virtual void CreateTable(Type classType)
        {
            if (classType == null)
            {
                throw new ArgumentNullException("classType");
            }
        }

        /// <summary>
        /// The class whose table has the name, or null where the session knows of none. The compliance database's
        /// tables are those of its classes, named by the classes that map to them.
        /// </summary>
        protected virtual Type GetTableClass(string tableName)
        {
            return null;
        }

        /// <summary>
        /// The value of an extended property of a table. The compliance database keeps none: a database that does overrides this.
        /// </summary>
        public virtual T GetExtentedProperty<T>(string tableName, string propertyName)
        {
            throw new NotSupportedException("sys.extended_properties");
        }

        /// <summary>
        /// Sets an extended property of a table. The compliance database keeps none: a database that does overrides this.
        /// </summary>
        public virtual void SetExtendedProperty(string tableName, string propertyName, object value)
        {
            throw new NotSupportedException("sys.sp_addextendedproperty");
        }

        /// <summary>
        /// Whether the transaction begun by <see cref="DoTransactionWithTableLock(string, IsolationLevel, bool, bool, bool, bool)"/>
        /// commits when it is disposed (rather than rolling back).
        /// </summary>
        public bool CommitOnDispose { get; set; }

        /// <summary>
        /// The number of transactions open on this session: 1 or 0.
        /// </summary>
        public int TransactionCount
        {
            get { return InTransaction ? 1 : 0; }
        }

        /// <summary>
        /// Begins a transaction that holds a lock on the table, for reading or for writing. The store takes a lock
        /// for each change, so the table needs no lock of its own; the transaction commits on its end where
        /// <see cref="CommitOnDispose"/> is set, else where <see cref="Session.ExplicitCommitTransaction"/> commits it.
        /// </summary>
        public IDbTransaction DoTransactionWithTableLock(string tableName, IsolationLevel isolationLevel, bool queryOverride, bool isNoLock, bool writeAccess, bool wait)
        {
            Ensure(tableName);
            return DoTransaction(isNoLock ? IsolationLevel.ReadUncommitted : isolationLevel, CommitOnDispose);
        }

        /// <summary>
        /// Makes the members of the class, by name, not kept in columns in this session.
        /// </summary>
        public void MakeMembersNonPersistent(Type classType, IEnumerable<string> memberNames)
        {
            XPClassInfo classInfo = GetClassInfo(classType);
            foreach (string name in memberNames ?? Enumerable.Empty<string>())
            {
                XPMemberInfo member = classInfo.FindMember(name);
                if (member != null && !member.IsKey && member.FindAttributeInfo(typeof(NonPersistentAttribute)) == null)
                {
                    member.AddAttribute(new NonPersistentAttribute());
                }
            }
        }

        /// <summary>
        /// Marks objects whose rows are to be replaced, rather than added, when they are next saved in bulk.
        /// </summary>
        public void RegisterForUpdate(IEnumerable objects)
        {
            m_ToUpdate.AddRange(objects.Cast<object>());
        }

        /// <summary>
        /// The rows of the class with the keys.
        /// </summary>
        public IQueryable Query(Type classType, IEnumerable keys)
        {
            XPMemberInfo key = GetClassInfo(classType).KeyProperty;
            var wanted = new HashSet<string>(keys.Cast<object>().Select(k => Convert.ToString(k, System.Globalization.CultureInfo.InvariantCulture)));
            var rows = Query(classType).Cast<object>()
                .Where(row => wanted.Contains(Convert.ToString(key.GetValue(row), System.Globalization.CultureInfo.InvariantCulture)))
                .ToList();
            return Queryable.AsQueryable((IEnumerable)typeof(Enumerable).GetMethod("Cast").MakeGenericMethod(classType).Invoke(null, new object[] { rows }));
        }

        /// <summary>
        /// Reads the rows of a query of this session, each column a persistent member of the query's class (with
        /// <paramref name="includeNonPersistent"/> too: the reader reads the persistent members either way).
        /// </summary>
        public IDataReader GetReaderFromQuery(IQueryable query, bool includeNonPersistent)
        {
            return new ObjectDataReader(query, GetClassInfo(query.ElementType));
        }

        /// <summary>
        /// The text of a query of this session: the rows that it reads and the conditions, order and projections
        /// that it applies, as the query expression spells them.
        /// </summary>
        public QuerySql GetSqlFromQuery(IEnumerable query, bool inlineParameters)
        {
            IQueryable queryable = Queryable.AsQueryable(query);
            return new QuerySql(GetClassInfo(queryable.ElementType).TableName, queryable.Expression.ToString());
        }

        /// <summary>
        /// Saves the rows that a reader reads as objects of the class, each column to the persistent member that maps
        /// to it; columns that no member maps to are left out. Returns the number of rows saved.
        /// </summary>
        /// <param name="classType">The class of the table.</param>
        /// <param name="reader">The rows.</param>
        /// <param name="keepIdentity">Whether the key columns' values are kept; the store keeps a key that is given and assigns one that is not.</param>
        /// <param name="inferFields">Whether the class's members were made from the reader's columns.</param>
        public long SaveBulk(Type classType, IDataReader reader, bool keepIdentity, bool inferFields = false)
        {
            return SaveBulkCore(classType, reader, CancellationToken.None);
        }

        /// <summary>
        /// Saves the rows that a reader reads as objects of the class, asynchronously, as
        /// <see cref="SaveBulk(Type, IDataReader, bool, bool)"/> does.
        /// </summary>
        public Task<long> SaveBulkAsync(Type classType, IDataReader reader, CancellationToken cancel, bool keepIdentity, bool inferFields = false)
        {
            return Task.Run(() => SaveBulkCore(classType, reader, cancel), cancel);
        }

        private long SaveBulkCore(Type classType, IDataReader reader, CancellationToken cancel)
        {
            XPClassInfo classInfo = GetClassInfo(classType);
            var members = Enumerable.Range(0, reader.FieldCount)
                .Select(i => classInfo.Members.FirstOrDefault(m => m.IsPersistent && string.Equals(m.MappingField, reader.GetName(i), StringComparison.OrdinalIgnoreCase)))
                .ToList();
            long count = 0;
            while (reader.Read())
            {
                cancel.ThrowIfCancellationRequested();
                object row = Activator.CreateInstance(classType);
                for (int i = 0; i < members.Count; i++)
                {
                    if (members[i] != null)
                    {
                        object value = reader.IsDBNull(i) ? null : reader.GetValue(i);
                        members[i].SetValue(row, ConvertColumn(value, members[i].MemberType));
                    }
                }
                Save(row);
                count++;
            }
            return count;
        }

        /// <summary>
        /// Saves rows in bulk to the table that <paramref name="ensureObjectType"/> names: each row is copied, member by
        /// persistent member, into an object of the table's class where it is not one already. A row marked by
        /// <see cref="RegisterForUpdate"/>, or any row where <paramref name="updateExisting"/> is set, replaces the
        /// stored row with its key.
        /// </summary>
        public virtual void SaveBulk<T>(IEnumerable<T> rows, bool updateExisting, string ensureObjectType, bool hatchOptimised)
        {
            Type tableClass = (ensureObjectType == null ? null : GetTableClass(ensureObjectType)) ?? typeof(T);
            var columns = new ColumnsByName(GetClassInfo(tableClass).Members.Where(m => m.IsPersistent).Select(m => m.Property));
            foreach (T row in rows.ToList())
            {
                object stored = tableClass.IsInstanceOfType(row) ? row : columns.CopyInto(Activator.CreateInstance(tableClass), row);
                if (updateExisting || m_ToUpdate.Contains(row))
                {
                    object existing = GetObjectByKey(tableClass, GetKeyValue(stored));
                    if (existing != null && !ReferenceEquals(existing, stored))
                    {
                        Delete(existing);
                    }
                }
                Save(stored);
            }
            m_ToUpdate.Clear();
        }

        private static object ConvertColumn(object value, Type type)
        {
            if (value == null)
            {
                return type.IsValueType && Nullable.GetUnderlyingType(type) == null ? Activator.CreateInstance(type) : null;
            }
            Type target = Nullable.GetUnderlyingType(type) ?? type;
            if (target.IsInstanceOfType(value))
            {
                return value;
            }
            if (target.IsEnum)
            {
                return Enum.ToObject(target, value);
            }
            return Convert.ChangeType(value, target, System.Globalization.CultureInfo.InvariantCulture);
        }

        private static void Ensure(string tableName)
        {
            if (string.IsNullOrEmpty(tableName))
            {
                throw new ArgumentException("tableName must not be empty.", "tableName");
            }
        }
    }
}
