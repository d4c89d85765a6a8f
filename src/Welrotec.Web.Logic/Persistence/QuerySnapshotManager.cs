/*
 * Keeps a copy of a model query's results in a separate snapshot database and serves later reads
 * from that copy. Results are requested through the base manager, which calls back into
 * ShouldGenerateSnapshot to decide whether to rebuild and into GetQueryResultsCore to fill a new
 * or recycled table. The query may be backed by an XPO session or be an in-memory list. The SQL
 * text (or column list) is hashed and stored as an extended property on the snapshot table, so
 * that later calls can detect a changed query. UpdateSnapshot refreshes selected rows in place
 * instead of rebuilding the whole table.
 */
namespace Welrotec.Web.Logic.Persistence
{
    using Welrotec.Common.Logging;
    using Welrotec.Web.Core;
    using Welrotec.Web.Core.Display;
    using Welrotec.Web.Core.Models;
    using Welrotec.Web.Core.Persistence;
    using GalveTix.Compliance;
    using GalveTix.Compliance.Database.API;
    using GalveTix.Database;
    using GalveTix.Database.Xpo;
    using DevExpress.Data.Filtering;
    using DevExpress.Xpo;
    using DevExpress.Xpo.Metadata;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Reflection.Emit;
    using System.Security.Cryptography;
    using System.Text;
    using System.Web.Hosting;
    using System.Xml.Linq;
    using System.Web;

    /// <summary>
    /// Snapshot manager for query results of type TModel; Query, the column set and the cached hash
    /// are fixed per instance.
    /// </summary>
    public class QuerySnapshotManager<TModel>
        : QuerySnapshotManagerBase<QuerySnapshotManager<TModel>.QuerySnapshotOptions>
    {

        /// <summary>
        /// Initialises a new instance of the QuerySnapshotManager class.
        /// </summary>
        /// <param name="databaseLayer">A database session to the live database containing queries to snapshot.</param>
        /// <param name="snapshotSession">A database session for the database containing recycled snapshots</param>
        /// <param name="sourceDatabaseSession">A database session provider for the Live database.</param>
        /// <param name="query">The query to be snapshotted.</param>
        /// <param name="excludeColumns">Columns to be excluded from the query.</param>
        public QuerySnapshotManager(
             GalveTix.Compliance.Database.API.IComplianceDatabaseLayer databaseLayer,
             Lazy<ISnapshotDatabaseSession> snapshotSession,
             Func<string, IPartitionedDatabaseSession> sourceDatabaseSession,
             IEnumerable<TModel> query = null,
             IEnumerable<string> excludeColumns = null,
             bool snapshotOptimizeEnabled = true,
             int snapshotRecycleSeconds = 3600)
            : base(databaseLayer, snapshotSession, snapshotOptimizeEnabled, snapshotRecycleSeconds)
        {
            // A null query becomes an empty array, so later AsQueryable calls on Query need no
            // null check.
            Query = query ?? new TModel[0];
            // The live session is only opened when a SQL-backed query first needs it, through
            // ExecuteReader or EnsureQueryHash.
            m_SourceDatabaseSession = new Lazy<XpoSession>(
                () =>
                {
                    var connectionString = GetQueryConnectionString("Live");
                    return sourceDatabaseSession(connectionString).Session;
                }
            );

            // Grid-driven column trimming applies only when optimisation is on, a query was given,
            // the code runs inside a hosted web request and the caller passed no explicit
            // exclusions; explicit exclusions always take priority.
            if (SnapshotOptimizeEnabled && query != null && HostingEnvironment.IsHosted
                && (excludeColumns == null || !excludeColumns.Any()))
            {
                // In this branch a current request with controller data is required; otherwise the
                // Ensure checks fail.
                Ensure.NotNull("HttpContext.Current", HttpContext.Current);
                var httpContext = HttpContext.Current.Wrapper();
                var controllerData = httpContext.GetRequestItem<IControllerData>(items => items.ControllerData, null);
                Ensure.NotNull("controllerData", controllerData);
                UnnecessaryColumns = new HashSet<string>(
                    UiHelper_Grid.GetGridUnnecessaryColumns(
                        controllerData.ControllerContext,
                        Conversion.CreateGenericList(GetModelType(), null),
                        null));
            }
            else
            {
                // With optimisation off or outside a web host, only the caller's exclusions
                // (possibly none) are dropped.
                UnnecessaryColumns = new HashSet<string>(excludeColumns ?? Enumerable.Empty<string>());
            }

            // The column trimming is applied to the source query's session at construction, so it
            // already holds when the snapshot is first read from the query.
            OptimizeColumns(Query);
        }

        /// <summary>
        /// Gets the snapshot session.
        /// </summary>
        public XpoSession GetSnapshotSession()
        {
            return SnapshotSession;
        }

        /// <summary>
        /// Passes null for the base overload's second argument.
        /// </summary>
        public QuerySnapshot GetSnapshotInfo(string queryContext = null)
        {
            return GetSnapshotInfo(queryContext, null);
        }

        /// <summary>
        /// Gets details of a query snapshot and if necessary regenerates it.
        /// </summary>
        /// <param name="queryContext">Query context.</param>
        /// <param name="generateAlways">Whether to generate a new snapshot, even if an existing one exists.</param>
        /// <param name="generateAuto">Whether to generate a new snapshot if the underlying query text has changed.</param>
        /// <returns>A collection of the query results.</returns>
        public IEnumerable<TModel> GetQueryResults(
                                        string queryContext,
                                        bool generateAlways = false,
                                        bool generateAuto = true)
        {
            // Passes null and true in the base call's second and fifth places with default
            // options; the cast relies on the base returning a query over the snapshot type, which
            // derives from TModel.
            return (IEnumerable<TModel>)GetQueryResults(
                queryContext,
                null,
                generateAlways,
                generateAuto,
                true,
                new QuerySnapshotOptions());
        }

        /// <summary>
        /// Updates a snapshot by removing the passed results from the existing snapshot.
        /// </summary>
        /// <param name="queryContext">Query context.</param>
        /// <param name="generateAlways">Whether to generate a new snapshot, even if an existing one exists.</param>
        /// <param name="generateAuto">Whether to generate a new snapshot if the underlying query text has changed.</param>
        /// <returns>A collection of the updated query results.</returns>
        public IEnumerable<TModel> UpdateSnapshot(
                                        IEnumerable keys,
                                        string queryContext,
                                        bool generateAlways = false,
                                        bool generateAuto = true)
        {
            // The current snapshot is read first, possibly regenerating it; this result is
            // returned unchanged when keys is empty, there is no snapshot info, or the update
            // fails.
            var resultsToUpdate = GetQueryResults(queryContext, generateAlways, generateAuto).AsQueryable();
            Ensure.ArgumentNotNull("keys", keys);

            var info = GetSnapshotInfo(queryContext);
            if (info != null && keys.Cast<object>().Count() > 0)
            {
                try
                {
                    // The write lock keeps readers off the table while rows are deleted and saved;
                    // it is released when the using block ends.
                    using (var lockTrans = LockSnapshotForWrite(info.SnapshotName, true))
                    {
                        // Filter the selected keys and remove any duplicates
                        var resultClassInfo = Session.GetClassInfo<TModel>();
                        // Keys are converted to the key property's type before Distinct, so that,
                        // for example, an int 5 and a long 5 collapse into one key and compare
                        // equal to keys read back from the databases.
                        keys = keys
                            .Cast<object>()
                            .Select(key => key.ConvertTo(resultClassInfo.KeyProperty.MemberType))
                            .Distinct()
                            .ToList();

                        var compiledQuery = Query.AsQueryable();
                        var keyExp = new OperandProperty(resultClassInfo.KeyProperty.Name);
                        // The live query is narrowed to the requested keys so that only those rows
                        // are read again from the source.
                        compiledQuery = compiledQuery.AppendWhere(DevExpressHelper.In(keyExp, keys));

                        List<TModel> queryResults = null;
                        using (StartTransaction(compiledQuery.GetSession()))
                        {
                            queryResults = compiledQuery.ToList();
                        }
                        // Key values of the rows that still match the query, taken in the snapshot
                        // session's key representation.
                        var queryKeys = queryResults.Select(res => SnapshotSession.GetKeyValue(res)).ToList();

                        // Get keys from snapshot.
                        var type = resultsToUpdate.ElementType;
                        // Keys of the requested rows currently stored in the snapshot table.
                        var existingKeys = SnapshotSession.Query(type, keys)
                            .MakeSelect(keyExp)
                            .Cast<object>()
                            .ToList();

                        // For example, with requested keys {1,2,3}, snapshot holding {1,2} and the
                        // live query returning {2,3}: key 1 is deleted, 2 is updated and 3 is new.
                        var keysToDelete = existingKeys.Except(queryKeys).ToList();
                        var keysInBoth = existingKeys.Intersect(queryKeys).ToLookup(key => key);
                        var newKeys = queryKeys.Except(existingKeys).ToLookup(key => key);
                        var existingObjectsToUpdate = queryResults.Where(res => keysInBoth.Contains(SnapshotSession.GetKeyValue(res))).ToList();

                        // Rows present in both places are registered for update, so the bulk save
                        // below can overwrite them rather than insert duplicates.
                        SnapshotSession.RegisterForUpdate(existingObjectsToUpdate);

                        // Use optimised model based on Query results.
                        OptimizeColumns(SnapshotSession, GetModelType());

                        // Delete the old objects
                        SnapshotSession.DeleteObjectsByKey(type, keysToDelete);

                        // Add the new and updated objects
                        SnapshotSession.SaveBulk(queryResults, true, type.Name, true);
                        // Deletes and saves become visible only after this commit; the result is
                        // then re-read through GetQuery so the trimmed columns apply.
                        SnapshotSession.ExplicitCommitTransaction();
                        resultsToUpdate = (IQueryable<TModel>)GetQuery(resultsToUpdate.ElementType);
                    }
                }
                catch (Exception e)
                {
                    // Failures are only logged at debug level; the caller gets the results read
                    // before the update.
                    log.Debug(e, "The table '{0}' could not be updated.", info.SnapshotName);
                }
            }

            return resultsToUpdate;
        }

        /// <summary>
        /// Deletes an existing query snapshot.
        /// </summary>
        /// <param name="queryContext">Query context.</param>
        public void DeleteSnapshot(string queryContext)
        {
            var info = GetSnapshotInfo(queryContext);
            if (info != null)
            {
                DeleteSnapshotCore(info.SnapshotName);
                // The snapshot table is dropped before its QuerySnapshot record is removed from
                // the live database.
                Session.DeleteObjectByKey<QuerySnapshot>(info.QuerySnapshotID);
            }
        }

        /// <summary>
        /// Gets the query being snapshotted.
        /// </summary>
        protected IEnumerable<TModel> Query { get; private set; }

        /// <summary>
        /// Member names that are made non-persistent on the sessions, so they are neither read from
        /// the source nor written to the snapshot.
        /// </summary>
        protected ISet<string> UnnecessaryColumns { get; private set; }

        /// <summary>
        /// Cached by EnsureQueryHash: the generated SQL for a session-backed query, or an empty
        /// string for an in-memory one.
        /// </summary>
        protected string QuerySqlText { get; private set; }

        /// <summary>
        /// Cached lower-case hex SHA-256 used to detect a changed query; once set it is never
        /// recomputed for this instance.
        /// </summary>
        protected string QueryHash { get; private set; }

        /// <summary>
        /// Checks to see if we need to regenerate the passed snapshot.
        /// </summary>
        /// <param name="snapshotInfo">The snapshot to check for validity.</param>
        /// <param name="generateAlways">Overrides all rules and always indicates a new snapshot is needed.</param>
        /// <param name="generateAuto">If query content has changed since the snapshot was taken indicates a new snapshot is needed.</param>
        /// <returns>True if a new snapshot is needed otherwise false.</returns>
        protected override bool ShouldGenerateSnapshot(QuerySnapshot snapshotInfo, bool generateAlways, bool generateAuto)
        {
            // generateAlways is the starting answer, but a fresh snapshot with an unchanged hash
            // can still override it below.
            var createNewSnapshot = generateAlways;
            try
            {
                if (snapshotInfo != null)
                {
                    var snapshotLifeTime = (DateTime.UtcNow - snapshotInfo.SnapshotDate).TotalSeconds;
                    // Despite its name, this constant is 43200 seconds, and the max means a
                    // snapshot is never recycled for age before 12 hours.
                    const int maxMinutes = 12 * 60 * 60;  // 12 hours
                    // With the default 3600 seconds, a snapshot expires at 43200 seconds; a
                    // setting of 86400 would raise that to 24 hours.
                    if (snapshotLifeTime >= Math.Max(SnapshotRecycleSeconds, maxMinutes))
                    {
                        // maximum lifetime exceeded, so a new snapshot is necessary
                        createNewSnapshot = true;
                    }
                    else if (generateAuto)
                    {
                        // The query has changed since we last made the snapshot so make a new one.
                        EnsureQueryHash();
                        var newHash = QueryHash;
                        // The hash stored by MakeSnapshot is compared with the current one; a
                        // missing property counts as changed unless both are null.
                        var existingHash = SnapshotSession.GetExtentedProperty<string>(snapshotInfo.SnapshotName, "SnapshotHash");
                        if (existingHash != newHash)
                        {
                            createNewSnapshot = true;
                        }
                        else if (generateAlways && snapshotLifeTime < SnapshotRecycleSeconds)
                        {
                            createNewSnapshot = false;
                        }
                    }
                }
                else
                {
                    createNewSnapshot = true;
                }
            }
            catch (Exception e)
            {
                // Any failure while checking, such as a missing table or property, leads to a
                // rebuild rather than an error.
                log.Warn(e, "Cannot determine validity of snapshot so generate a new one.");
                createNewSnapshot = true;
            }

            return createNewSnapshot;
        }

        /// <summary>
        /// Fills or describes the snapshot table: recycling the given type and transaction when
        /// both are supplied, creating a new type otherwise, or only building a description when
        /// generate is false.
        /// </summary>
        protected override void GetQueryResultsCore(
            int operatorId,
            string queryContext,
            int? reportId,
            bool generate,
            QuerySnapshotOptions options,
            ref QueryInfo queryInfo,
            ref IDbTransaction transaction)
        {
            if (generate)
            {
                if (queryInfo != null && transaction != null)
                {
                    try
                    {
                        log.Info(
                            "Generating and saving query '{0}' for user '{1}' to recycled snapshot '{2}'.",
                            queryContext, GalveTix.Compliance.ComplianceIdentity.UserName, queryInfo.QueryType.Name);
                        queryInfo.NumberOfRows = MakeSnapshot(GetModelType(), queryInfo.QueryType, true);
                    }
                    catch (Exception e)
                    {
                        // On failure the passed transaction is disposed and both refs are cleared,
                        // which sends control into the new-snapshot branch below.
                        log.Warn(e, "Could not recycle snapshot '{0}'.", queryInfo.QueryType.Name);

                        // Put into fallback mode.
                        queryInfo = null;
                        transaction.Dispose();
                        transaction = null;
                    }
                }

                // A new table is built only when both are null; after this branch the caller holds
                // a read lock on it through transaction.
                if (queryInfo == null && transaction == null)
                {
                    var newQueryInfo = new QueryInfo
                    {
                        SourceConnection = "Live",
                    };

                    // Get a dynamically defined type for the Snapshot
                    newQueryInfo.QueryType = GetDynamicTypeFromSubType(operatorId, queryContext);

                    log.Info(
                        "Generating and saving query '{0}' for user '{1}' to new snapshot '{2}'.",
                        queryContext, GalveTix.Compliance.ComplianceIdentity.UserName, newQueryInfo.QueryType.Name);
                    newQueryInfo.NumberOfRows = MakeSnapshot(GetModelType(), newQueryInfo.QueryType, false);

                    queryInfo = newQueryInfo;
                    // Taken after the table has been written, so readers see the completed
                    // snapshot.
                    transaction = LockSnapshotForRead(newQueryInfo.QueryType.Name, true);
                }
            }
            else
            {
                // When not generating, the caller must not pass existing info or a lock; the type
                // is still built so the existing table can be queried.
                Ensure.MustBeNull("queryInfo", queryInfo);
                Ensure.MustBeNull("transaction", transaction);

                var newQueryInfo = new QueryInfo
                {
                    SourceConnection = "Live",
                };

                // Get a dynamically defined type for the Snapshot
                newQueryInfo.QueryType = GetDynamicTypeFromSubType(operatorId, queryContext);
                newQueryInfo.NumberOfRows = 0;

                queryInfo = newQueryInfo;
                transaction = null;
            }
        }

        protected long MakeSnapshot(Type sourceType, Type destinationType, bool recycle)
        {
            IDataReader snapshotReader = null;
            // The disposable is the source transaction or an empty one; the nested using disposes
            // the reader before that transaction.
            using (var disposeReader = ExecuteReader(Query.AsQueryable(), out snapshotReader))
            {
                using (snapshotReader)
                {
                    // The model type is always used as source; the sourceType argument is not
                    // read.
                    long retVal = MakeSnapshot(snapshotReader, GetModelType(), destinationType, true, recycle);
                    EnsureQueryHash();
                    if (!string.IsNullOrEmpty(QueryHash))
                    {
                        // The hash is written after the rows, so a failed fill leaves no matching
                        // hash and ShouldGenerateSnapshot will rebuild.
                        SnapshotSession.SetExtendedProperty(destinationType.Name, "SnapshotHash", QueryHash);
                    }
                    if (!string.IsNullOrEmpty(QuerySqlText))
                    {
                        // Stored text is cut to 1249 * 3 = 3747 characters; a 5000-character query
                        // is saved as 3747 characters plus "...", 3750 in all.
                        var sqlText = QuerySqlText.Substring(0, Math.Min(1249 * 3, QuerySqlText.Length));
                        if (sqlText.Length < QuerySqlText.Length)
                        {
                            sqlText += "...";
                        }

                        SnapshotSession.SetExtendedProperty(destinationType.Name, "SnapshotSqlText", sqlText);
                    }

                    return retVal;
                }
            }
        }

        /// <summary>
        /// Execute a query as a data reader.
        /// </summary>
        /// <param name="query">The query to execute.</param>
        /// <param name="reader">The resulting reader.</param>
        /// <returns></returns>
        /// <remarks>
        /// If executing a SQL query, the result is affected by optimisation settings of the sql session.
        /// </remarks>
        private IDisposable ExecuteReader(IQueryable query, out IDataReader reader)
        {
            // Checks the field Query rather than the query argument; both are the same query when
            // called from MakeSnapshot.
            if (IsSqlQuery(Query))
            {
                var criteriaSession = m_SourceDatabaseSession.Value;
                var trans = StartTransaction(criteriaSession);
                // The reader streams rows while the transaction started on the live session is
                // open.
                reader = criteriaSession.GetReaderFromQuery(query, false);
                return trans;
            }

            var classInfo = Session.GetClassInfo<TModel>();
            // For in-memory queries, rows are read from the objects themselves, using TModel's
            // class metadata.
            reader = new ObjectDataReader(Query, classInfo, null);
            return Disposable.Empty();
        }

        protected override IQueryable GetQuery(Type queryType)
        {
            // The trimmed columns must be non-persistent on the snapshot session before querying,
            // or the query could select columns the snapshot never stored.
            OptimizeColumns(SnapshotSession, queryType);
            return base.GetQuery(queryType);
        }

        protected override XDocument GetXmlFromType(Type modelType, QuerySnapshotOptions options)
        {
            return CustomViewXml.GetXmlFromType(modelType, false);
        }

        protected override Type GetDynamicTypeFromXml(XDocument typeXml)
        {
            return CustomViewXml.GetDynamicTypeFromXml(typeXml, GetModelType());
        }

        #region Helper methods

        /// <summary>
        /// A query counts as SQL-backed when its queryable exposes an XPO session; plain in-memory
        /// lists have none.
        /// </summary>
        protected bool IsSqlQuery(IEnumerable<TModel> query)
        {
            var criteriaSession = query.AsQueryable().GetSession();
            return criteriaSession != null;
        }

        /// <summary>
        /// Trims columns on the session the query runs against; an in-memory query over object has
        /// no usable metadata and is left alone.
        /// </summary>
        private void OptimizeColumns(IEnumerable<TModel> modelList)
        {
            if (IsSqlQuery(modelList))
            {
                OptimizeColumns(modelList.AsQueryable().GetSession(), GetModelType());
            }
            else if(typeof(TModel) != typeof(object))
            {
                OptimizeColumns(Session, GetModelType());
            }
        }

        protected override void OptimizeColumns(XpoSession session, Type modelType, IDataReader reader = null)
        {
            base.OptimizeColumns(session, modelType, reader);
            // After base optimisation, the unnecessary columns are removed from the persistent
            // members of the model type on that session.
            session.MakeMembersNonPersistent(modelType, UnnecessaryColumns);
        }

        /// <summary>
        /// Builds a runtime type derived from the model type and marked persistent, so XPO maps it
        /// to the snapshot table named for this operator and context.
        /// </summary>
        private Type GetDynamicTypeFromSubType(int operatorId, string queryContext)
        {
            var name = GetSnapshotName(operatorId, queryContext);
            TypeBuilder builder = global::DynamicTypeBuilder.CreateType(name, GetModelType());
            global::DynamicTypeBuilder.CreateAttribute(builder, typeof(PersistentAttribute));
            var type = builder.CreateType();

            return type;
        }

        /// <summary>
        /// The element type can be more derived than TModel, so it is used instead of
        /// typeof(TModel).
        /// </summary>
        private Type GetModelType()
        {
            return Query.AsQueryable().ElementType;
        }

        protected override string GetSnapshotName(string operatorId, string queryContext, string suffix)
        {
            // Slashes become underscores and outer underscores are trimmed; operator "7", context
            // "/Reports/Daily/" and suffix "a" give "Query_op7_Reports_Daily_a".
            return string.Format("Query_op{0}_{1}_{2}", operatorId, queryContext.Replace("/", "_").Trim('_'), suffix);
        }

        /// <summary>
        /// Computes the SQL text and hash only once per instance; for in-memory queries the hash
        /// covers the persistent column names, so only a change of columns forces regeneration.
        /// </summary>
        private void EnsureQueryHash()
        {
            if (IsSqlQuery(Query))
            {
                QuerySqlText = QuerySqlText ?? m_SourceDatabaseSession.Value.GetSqlFromQuery(Query, true).Sql;
                QueryHash = QueryHash ?? GetSha256FromString(QuerySqlText);
            }
            else
            {
                var classInfo = Session.GetClassInfo<TModel>();
                QuerySqlText = QuerySqlText ?? string.Empty;
                QueryHash = QueryHash
                    ?? GetSha256FromString(
                        string.Join(";", classInfo.PersistentProperties.OfType<XPMemberInfo>().Select(mem => mem.MappingField ?? mem.Name)));
            }
        }

        private string GetSha256FromString(string data)
        {
            var sha256 = new SHA256CryptoServiceProvider();
            StringBuilder sb = new StringBuilder();
            // Produces 32 bytes, written as 64 lower-case hex characters with two digits per byte.
            byte[] retVal = sha256.ComputeHash(Encoding.UTF8.GetBytes(data), 0, Encoding.UTF8.GetByteCount(data));
            foreach (byte val in retVal)
            {
                sb.Append(val.ToString("x2"));
            }
            return sb.ToString();
        }

        #endregion

        #region Fields

        /// <summary>
        /// Factory signature supplying the query, the optimisation flag and the recycle period.
        /// </summary>
        public delegate QuerySnapshotManager<TModel> Factory(IEnumerable<TModel> query, bool snapshotOptimizeEnabled, int snapshotRecycleSeconds);

        #endregion

        #region Variables

        /// <summary>
        /// One logger per closed generic type of the manager.
        /// </summary>
        private static readonly ILogger log = LogManager.GetLogger<QuerySnapshotManager<TModel>>();
        /// <summary>
        /// Lazily created session on the "Live" database; only touched for SQL-backed queries.
        /// </summary>
        private Lazy<XpoSession> m_SourceDatabaseSession;

        #endregion

        #region Classes

        /// <summary>
        /// Carries no settings; it only fills the options type parameter of the base manager.
        /// </summary>
        public class QuerySnapshotOptions
        {
            public QuerySnapshotOptions()
            {
            }
        }

        #endregion
    }
}
