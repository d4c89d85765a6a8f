using System;
using System.Collections;
using System.Data;
using System.Linq;
using System.Reflection.Emit;
using System.Threading;
using System.Threading.Tasks;
using DevExpress.Xpo;
using GalveTix.Compliance.Database.API;
using GalveTix.Compliance.Logic.Core.API.CustomView;
using GalveTix.Database.Xpo;
using Welrotec.Common.Logging;
using Welrotec.Web.Core;
using Welrotec.Web.Data.ViewModels.Reports;
using Welrotec.Web.Logic.Configuration;

namespace Welrotec.Web.Logic.Persistence
{
    /// <summary>
    /// Keeps the results of a report in snapshot tables of the snapshot database: a report's query is run once, its
    /// rows saved to a table of their own for the operator and the query context, and read back from there until the
    /// snapshot is generated anew. Derived classes say where the rows come from.
    /// </summary>
    public abstract class ReportSnapshotManagerBase : QuerySnapshotManagerBase<ReportSnapshotManagerBase.QuerySnapshotOptions>
    {
        private static readonly ILogger log = LogManager.GetLogger<ReportSnapshotManagerBase>();

        /// <summary>
        /// Initialises a new instance of the <see cref="ReportSnapshotManagerBase"/> class.
        /// </summary>
        /// <param name="config">The web UI configuration: the reports' timeout and whether they are generated asynchronously.</param>
        /// <param name="databaseLayer">The database layer of the compliance database.</param>
        /// <param name="snapshotSession">The session to the snapshot database.</param>
        protected ReportSnapshotManagerBase(IWebUIConfiguration config, IComplianceDatabaseLayer databaseLayer, Lazy<ISnapshotDatabaseSession> snapshotSession)
            : base(databaseLayer, snapshotSession)
        {
            Ensure.ArgumentNotNull("config", config);

            Config = config;
        }

        /// <summary>
        /// The web UI configuration.
        /// </summary>
        protected IWebUIConfiguration Config { get; private set; }

        /// <summary>
        /// Runs the report's query on the source database and reads its rows.
        /// </summary>
        /// <param name="connectionString">The connection string of the source database.</param>
        /// <param name="sql">The report's query.</param>
        /// <param name="options">The report's options: its parameters and row limit.</param>
        /// <param name="reader">The reader of the rows.</param>
        /// <returns>What is to be disposed when the rows have been read.</returns>
        protected abstract IDisposable ExecuteReader(string connectionString, string sql, QuerySnapshotOptions options, out IDataReader reader);

        /// <summary>
        /// Runs the report's query on the source database and reads its rows, asynchronously. Unless a derived class
        /// reads them otherwise, the query runs as <see cref="ExecuteReader"/> runs it.
        /// </summary>
        /// <returns>What is to be disposed when the rows have been read, and the reader of the rows.</returns>
        protected virtual Task<Tuple<IDisposable, IDataReader>> ExecuteReaderAsync(string connectionString, string sql, QuerySnapshotOptions options, CancellationToken cancel)
        {
            cancel.ThrowIfCancellationRequested();
            IDataReader reader;
            IDisposable transaction = ExecuteReader(connectionString, sql, options, out reader);
            return Task.FromResult(Tuple.Create(transaction, reader));
        }

        /// <summary>
        /// Gets the results of a saved report: the rows of its snapshot, generated where there is none or where asked.
        /// </summary>
        /// <param name="reportId">The saved report (saved search).</param>
        /// <param name="queryParams">The report's parameters.</param>
        /// <param name="generateAlways">Whether to generate a new snapshot, even where one exists.</param>
        /// <param name="generateAuto">Whether to generate a new snapshot where the existing one is out of date.</param>
        /// <param name="saveOnGenerate">Whether results are to be generated and saved; if not, only the schema of the results is returned (no rows).</param>
        /// <param name="rowLimit">The greatest number of rows, or null for all.</param>
        /// <param name="timeout">The time in milliseconds that the report's query may take, or null for the configured report timeout.</param>
        /// <param name="modelType">The class of the rows, or null for a class made from the report's columns.</param>
        /// <param name="overrideQueryContext">The query context under which the snapshot is kept, or null for the report's own.</param>
        /// <returns>The report's rows.</returns>
        public IEnumerable GetReportResults(int reportId, object queryParams, bool generateAlways = false, bool generateAuto = false, bool saveOnGenerate = true, int? rowLimit = null, int? timeout = null, Type modelType = null, string overrideQueryContext = null)
        {
            var report = Session.EnsureObjectByKey<ComplianceSavedSearch>(reportId);
            var queryContext = overrideQueryContext ?? ReportInfoModel.GetQueryContext(reportId);
            var options = new QuerySnapshotOptions
            {
                Sql = report.SearchSQL,
                Connection = report.SearchSQLConnection,
                QueryParams = queryParams,
                RowLimit = rowLimit,
                Timeout = timeout,
                ModelType = modelType
            };

            if (!saveOnGenerate)
            {
                QueryInfo info = null;
                IDbTransaction transaction = null;
                GetQueryResultsCore(GetCurrentOperatorId(), queryContext, reportId, false, options, ref info, ref transaction);
                return Conversion.CreateGenericList(info.QueryType, null);
            }

            return GetQueryResults(queryContext, reportId, generateAlways, generateAuto, true, options);
        }

        /// <summary>
        /// Gets the results of a report's query (such as the preview of a report being built): the rows of its
        /// snapshot, generated where there is none or where asked.
        /// </summary>
        /// <param name="sql">The report's query.</param>
        /// <param name="columnMapping">The report's columns.</param>
        /// <param name="queryParams">The report's parameters.</param>
        /// <param name="generateAlways">Whether to generate a new snapshot, even where one exists.</param>
        /// <param name="generateAuto">Whether to generate a new snapshot where the existing one is out of date.</param>
        /// <param name="autoCreateNewSnapshot">Whether to generate a new snapshot where the existing one cannot be read.</param>
        /// <param name="timeout">The time in milliseconds that the report's query may take.</param>
        /// <param name="queryContext">The query context under which the snapshot is kept.</param>
        /// <returns>The report's rows.</returns>
        public IEnumerable GetReportResults(string sql, CustomViewColumnMappingCollection columnMapping, object queryParams, bool generateAlways, bool generateAuto, bool autoCreateNewSnapshot, int timeout, string queryContext)
        {
            Ensure.ArgumentNotNull("sql", sql);
            return GetQueryResults(queryContext, null, generateAlways, generateAuto, autoCreateNewSnapshot, new QuerySnapshotOptions
            {
                Sql = sql,
                QueryParams = queryParams,
                ColumnMapping = columnMapping,
                Timeout = timeout
            });
        }

        /// <summary>
        /// Gets the bookkeeping record of a report's snapshot for the signed-in operator, if one exists.
        /// </summary>
        /// <param name="reportId">The saved report.</param>
        /// <param name="queryContext">The query context under which the report's snapshot is kept.</param>
        public QuerySnapshot GetSnapshotInfo(int reportId, string queryContext)
        {
            return GetSnapshotInfo(queryContext, (int?)reportId);
        }

        /// <summary>
        /// Deletes the snapshots of a saved report, those of every operator.
        /// </summary>
        /// <param name="reportId">The saved report.</param>
        public void DeleteSnapshots(int reportId)
        {
            var snapshots = Session.Query<QuerySnapshot>().Where(snapshot => snapshot.ComplianceSavedSearchIDNullable == reportId).ToList();
            DeleteSnapshots(snapshots);
        }

        /// <summary>
        /// Deletes the snapshots kept under a query context, those of every operator.
        /// </summary>
        /// <param name="queryContext">The query context.</param>
        public void DeleteSnapshots(string queryContext)
        {
            var fullQueryContext = GetFullQueryContext(queryContext);
            var snapshots = Session.Query<QuerySnapshot>().Where(snapshot => snapshot.QueryContext == fullQueryContext).ToList();
            DeleteSnapshots(snapshots);
        }

        /// <summary>
        /// Deletes the snapshots kept under the query contexts that begin with a prefix and that are older than the
        /// given age, but those kept under the excluded query context.
        /// </summary>
        /// <param name="queryContextPrefix">The beginning of the query contexts.</param>
        /// <param name="excludeQueryContext">The query context whose snapshots are kept.</param>
        /// <param name="olderThanSeconds">The age in seconds beyond which snapshots are deleted.</param>
        public void DeleteSnapshots(string queryContextPrefix, string excludeQueryContext, int olderThanSeconds)
        {
            var fullPrefix = GetFullQueryContext(queryContextPrefix);
            var fullExclude = excludeQueryContext == null ? null : GetFullQueryContext(excludeQueryContext);
            var threshold = DateTime.UtcNow.AddSeconds(-olderThanSeconds);
            var snapshots = Session.Query<QuerySnapshot>()
                .Where(snapshot => snapshot.QueryContext.StartsWith(fullPrefix) && snapshot.QueryContext != fullExclude && snapshot.SnapshotDate < threshold)
                .ToList();
            DeleteSnapshots(snapshots);
        }

        private void DeleteSnapshots(System.Collections.Generic.IEnumerable<QuerySnapshot> snapshots)
        {
            foreach (var snapshot in snapshots)
            {
                DeleteSnapshotCore(snapshot.SnapshotName);
                Session.DeleteObjectByKey<QuerySnapshot>(snapshot.QuerySnapshotID);
            }
        }

        /// <inheritdoc/>
        protected override void GetQueryResultsCore(int operatorId, string queryContext, int? reportId, bool generate, QuerySnapshotOptions options, ref QueryInfo queryInfo, ref IDbTransaction transaction)
        {
            var connectionString = GetQueryConnectionString(options.Connection);

            if (generate)
            {
                // A snapshot is recycled only where its table takes the rows of the model asked for (a bulk copy of
                // another model's columns would fail); otherwise a new snapshot is made.
                if (queryInfo != null && transaction != null && (options.ModelType == null || options.ModelType.IsAssignableFrom(queryInfo.QueryType)))
                {
                    try
                    {
                        log.Info("Generating report '{0}' for operator {1} into recycled snapshot '{2}'.", queryContext, operatorId, queryInfo.QueryType.Name);
                        transaction.Dispose();
                        Type recycledType = queryInfo.QueryType;
                        queryInfo.NumberOfRows = GenerateSnapshot(connectionString, options, reader => recycledType, recycle: true);
                        queryInfo.SourceConnection = options.Connection;
                        transaction = LockSnapshotForRead(queryInfo.QueryType.Name, true);
                        return;
                    }
                    catch (Exception e)
                    {
                        log.Warn(e, "Could not recycle snapshot '{0}'.", queryInfo.QueryType.Name);
                        queryInfo = null;
                        transaction = null;
                    }
                }

                var newQueryInfo = new QueryInfo { SourceConnection = options.Connection };
                var name = GetSnapshotName(operatorId, queryContext);

                log.Info("Generating report '{0}' for operator {1} into new snapshot '{2}'.", queryContext, operatorId, name);
                newQueryInfo.NumberOfRows = GenerateSnapshot(connectionString, options, reader => newQueryInfo.QueryType = GetSnapshotType(name, options, reader), recycle: false);

                queryInfo = newQueryInfo;
                transaction = LockSnapshotForRead(newQueryInfo.QueryType.Name, true);
            }
            else
            {
                queryInfo = new QueryInfo
                {
                    SourceConnection = options.Connection,
                    QueryType = GetSnapshotType(operatorId, queryContext, connectionString, options),
                    NumberOfRows = 0
                };
                transaction = null;
            }
        }

        /// <inheritdoc/>
        protected override string GetSnapshotName(string operatorId, string queryContext, string suffix)
        {
            return string.Format("Report_op{0}_{1}_{2}", operatorId, queryContext.Replace("/", "_").Trim('_'), suffix);
        }

        /// <summary>
        /// Runs the report's query and saves its rows to the snapshot table of the class that the function gives for
        /// the query's reader, within the report's timeout.
        /// </summary>
        private long GenerateSnapshot(string connectionString, QuerySnapshotOptions options, Func<IDataReader, Type> snapshotType, bool recycle)
        {
            var timeout = options.Timeout ?? (int)TimeSpan.FromSeconds(Config.ReportTimeoutSeconds).TotalMilliseconds;
            var inferFields = options.ModelType == null && options.ColumnMapping == null;

            if (Config.IsReportAsyncEnabled)
            {
                using (var cancel = timeout > 0 ? new CancellationTokenSource(timeout) : new CancellationTokenSource())
                {
                    var opened = ExecuteReaderAsync(connectionString, options.Sql, options, cancel.Token).GetAwaiter().GetResult();
                    using (opened.Item1)
                    using (var reader = opened.Item2)
                    {
                        return MakeSnapshotAsync(reader, options.ModelType, snapshotType(reader), inferFields, recycle, cancel.Token).GetAwaiter().GetResult();
                    }
                }
            }

            IDataReader snapshotReader;
            using (ExecuteReader(connectionString, options.Sql, options, out snapshotReader))
            using (snapshotReader)
            {
                return MakeSnapshot(snapshotReader, options.ModelType, snapshotType(snapshotReader), inferFields, recycle);
            }
        }

        /// <summary>
        /// A new class for the snapshot table of the report's rows, as <see cref="GetSnapshotType(string, QuerySnapshotOptions, IDataReader)"/>
        /// makes it; the report's query is run for its columns only where neither the model nor the columns are given.
        /// </summary>
        private Type GetSnapshotType(int operatorId, string queryContext, string connectionString, QuerySnapshotOptions options)
        {
            var name = GetSnapshotName(operatorId, queryContext);
            if (options.ModelType != null || options.ColumnMapping != null)
            {
                return GetSnapshotType(name, options, null);
            }

            IDataReader reader;
            using (ExecuteReader(connectionString, options.Sql, options, out reader))
            using (reader)
            {
                return GetSnapshotType(name, options, reader);
            }
        }

        /// <summary>
        /// A new class, of the name, for the snapshot table of the report's rows: derived from the model where one is
        /// given, else with a property for each of the report's columns, or, where the columns are not given, for each
        /// column that the reader of the report's query reads. Its key is the row's number in the snapshot.
        /// </summary>
        private static Type GetSnapshotType(string name, QuerySnapshotOptions options, IDataReader reader)
        {
            if (options.ModelType != null)
            {
                TypeBuilder derived = global::DynamicTypeBuilder.CreateType(name, options.ModelType);
                global::DynamicTypeBuilder.CreateAttribute(derived, typeof(PersistentAttribute));
                if (!options.ModelType.GetProperties().Any(prop => prop.IsDefined(typeof(KeyAttribute), true)))
                {
                    global::DynamicTypeBuilder.CreateProperty(derived, SnapshotRowKeyName, typeof(int))
                        .CreateAttribute(typeof(KeyAttribute), new object[] { true });
                }
                return derived.CreateType();
            }

            var columns = options.ColumnMapping != null
                ? options.ColumnMapping.Select(col => Tuple.Create(col.ColumnName, col.FieldType ?? typeof(string))).ToList()
                : Enumerable.Range(0, reader.FieldCount).Select(i => Tuple.Create(reader.GetName(i), reader.GetFieldType(i))).ToList();

            TypeBuilder builder = global::DynamicTypeBuilder.CreateType(name, typeof(object));
            global::DynamicTypeBuilder.CreateAttribute(builder, typeof(PersistentAttribute));
            global::DynamicTypeBuilder.CreateProperty(builder, SnapshotRowKeyName, typeof(int))
                .CreateAttribute(typeof(KeyAttribute), new object[] { true });
            foreach (var column in columns.Where(col => col.Item1 != SnapshotRowKeyName))
            {
                var type = column.Item2.IsValueType && Nullable.GetUnderlyingType(column.Item2) == null ? typeof(Nullable<>).MakeGenericType(column.Item2) : column.Item2;
                global::DynamicTypeBuilder.CreateProperty(builder, column.Item1, type);
            }
            return builder.CreateType();
        }

        /// <summary>
        /// The name of the key column that a snapshot table gets where its rows have no key of their own.
        /// </summary>
        private const string SnapshotRowKeyName = "SnapshotRowID";

        /// <summary>
        /// What a report's snapshot is made from: the report's query, its parameters and columns.
        /// </summary>
        public class QuerySnapshotOptions
        {
            /// <summary>
            /// The report's query.
            /// </summary>
            public string Sql { get; set; }

            /// <summary>
            /// The database that the query runs on: "Live" (or empty) for the compliance database, "DataWarehouse", or a connection string.
            /// </summary>
            public string Connection { get; set; }

            /// <summary>
            /// The report's parameters: an object whose properties are the query's parameters.
            /// </summary>
            public object QueryParams { get; set; }

            /// <summary>
            /// The greatest number of rows, or null for all.
            /// </summary>
            public int? RowLimit { get; set; }

            /// <summary>
            /// The report's columns, or null where they are those that the query returns.
            /// </summary>
            public CustomViewColumnMappingCollection ColumnMapping { get; set; }

            /// <summary>
            /// The time in milliseconds that the query may take, or null for the configured report timeout.
            /// </summary>
            public int? Timeout { get; set; }

            /// <summary>
            /// The class of the rows, or null for a class made from the report's columns.
            /// </summary>
            public Type ModelType { get; set; }
        }
    }
}
