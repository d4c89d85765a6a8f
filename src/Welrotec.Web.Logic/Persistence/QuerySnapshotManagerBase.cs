using System;
using System.Collections;
using System.Data;
using System.Data.Common;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using System.Xml.Linq;
using DevExpress.Xpo;
using DevExpress.Xpo.DB.Exceptions;
using DevExpress.Xpo.Metadata;
using Welrotec.Common.Logging;
using Welrotec.Web.Core;
using Welrotec.Web.Core.Configuration;
using Welrotec.Web.Core.Display;
using Welrotec.Web.Core.Models;
using Welrotec.Web.Core.Persistence;
using GalveTix.Compliance.Database.API;
using GalveTix.Compliance.Logic.Core.API;
using GalveTix.Database.Xpo;
using GalveTix.Compliance.Data.API;
using GalveTix.Compliance.Logic.Core.Impl;
using Microsoft.CSharp.RuntimeBinder;
using DevExpress.Xpo.DB;

namespace Welrotec.Web.Logic.Persistence
{
    /// <summary>
    /// Bookkeeping records (QuerySnapshot) live in the main session, while the snapshot tables
    /// themselves live in the snapshot session.
    /// </summary>
    public abstract class QuerySnapshotManagerBase<TOptions>
    {
        /// <summary>
        /// Standard logger for instances of this class.
        /// </summary>
        private static readonly ILogger log = LogManager.GetLogger<QuerySnapshotManagerBase<object>>();

        private readonly Lazy<ISnapshotDatabaseSession> m_SnapshotSession;

        public QuerySnapshotManagerBase(IComplianceDatabaseLayer databaseLayer, Lazy<ISnapshotDatabaseSession> snapshotSession, bool snapshotOptimizeEnabled = true, int snapshotRecycleSeconds = 3600)
        {
            Ensure.ArgumentNotNull("databaseLayer", databaseLayer);

            DatabaseLayer = databaseLayer;
            Session = databaseLayer.GetXpoSession();
            m_SnapshotSession = snapshotSession;
            SnapshotOptimizeEnabled = snapshotOptimizeEnabled;
            // Negative values are clamped to zero.
            SnapshotRecycleSeconds = Math.Max(snapshotRecycleSeconds, 0);
        }

        protected IComplianceDatabaseLayer DatabaseLayer { get; private set; }

        protected XpoSession Session { get; private set; }

        protected XpoSession SnapshotSession
        {
            get
            {
                // The first access creates the snapshot session.
                return m_SnapshotSession.Value.Session;
            }
        }

        /// <summary>
        /// If true, enables use of pre-generated XML snapshots to provide faster migration.
        /// </summary>
        protected bool SnapshotOptimizeEnabled { get; private set; }

        /// <summary>
        /// The maximum time a snapshot can live for before being reused.
        /// </summary>
        protected int SnapshotRecycleSeconds { get; private set; }

        /// <summary>
        /// When generating, implementations must set queryInfo with its QueryType and NumberOfRows,
        /// because the bookkeeping record is filled from them.
        /// </summary>
        protected abstract void GetQueryResultsCore(int operatorId, string queryContext, int? reportId, bool generate, TOptions options, ref QueryInfo queryInfo, ref IDbTransaction transaction);
        protected abstract string GetSnapshotName(string operatorId, string queryContext, string suffix);

        /// <summary>
        /// Transforms the query context to a fully qualified context with the prefix and without and trailing '/'.
        /// </summary>
        /// <param name="queryContext">The short context without the prefixing 'ctx://'.</param>
        /// <returns>The full context for use with the snapshot repository.</returns>
        public static string GetFullQueryContext(string queryContext)
        {
            // Uses default options, so only queryContext or the request's settings context decides
            // the result.
            return GetFullQueryContext(queryContext, default(TOptions));
        }

        /// <summary>
        /// Gets the snapshot database information based on the compliance operator and the query context.
        /// </summary>
        /// <param name="queryContext">The short context without the prefixing 'ctx://'.</param>
        /// <param name="reportId">Report ID.</param>
        /// <returns>The snapshot information, if it exists.</returns>
        protected QuerySnapshot GetSnapshotInfo(string queryContext, int? reportId = null)
        {
            var fullQueryContext = GetFullQueryContext(queryContext);
            var operatorId = GetCurrentOperatorId();

            // Returns null when no record exists for this operator and context.
            return
            (
                from snapshot in Session.Query<QuerySnapshot>()
                where
                    snapshot.QueryContext == fullQueryContext &&
                    snapshot.ComplianceOperatorID == operatorId
                select snapshot
            )
            .FirstOrDefault();
        }

        protected IEnumerable GetQueryResults(string queryContext, int? reportId, bool generateAlways, bool generateAuto, bool generateTest, TOptions options)
        {
            queryContext = GetQueryContext(queryContext, options);
            var fullQueryContext = GetFullQueryContext(queryContext);
            var operatorId = GetCurrentOperatorId();

            // Check for an existing snapshot
            var snapshotInfo = GetSnapshotInfo(queryContext, reportId);
            var generateSnapshot = ShouldGenerateSnapshot(snapshotInfo, generateAlways, generateAuto);
            QueryInfo queryInfo = null;
            IDbTransaction transaction = null;
            // A failed test forces regeneration even when ShouldGenerateSnapshot said no.
            if (generateTest && !TestSnapshot(snapshotInfo, generateSnapshot, out queryInfo, out transaction))
            {
                generateSnapshot = true;
            }

            // Generate a snapshot
            if (generateSnapshot)
            {
                // When a test just passed, queryInfo names the table in use and that table is
                // kept. Otherwise the exclusion is null and every matching table is dropped.
                DeleteAllSnapshots(operatorId, queryContext, excludeSnapshotName: queryInfo?.QueryType.Name);

                DateTime timePass1 = DateTime.UtcNow;
                GetQueryResultsCore(operatorId, queryContext, reportId, generate: true, options: options, queryInfo: ref queryInfo, transaction: ref transaction);
                DateTime timePass2 = DateTime.UtcNow;

                snapshotInfo = snapshotInfo ?? new QuerySnapshot();
                snapshotInfo.ComplianceSavedSearchIDNullable = reportId;
                snapshotInfo.QueryContext = fullQueryContext;
                snapshotInfo.ComplianceOperatorID = operatorId;
                // The snapshot table name is the query type name, and DeleteSnapshotCore and
                // TestSnapshot rely on that.
                snapshotInfo.SnapshotName = queryInfo.QueryType.Name;
                snapshotInfo.SnapshotSchema = GetXmlFromType(queryInfo.QueryType, options: options).ToString();
                snapshotInfo.SnapshotDate = DateTime.UtcNow;
                // For example, a build taking 1234.6 ms is stored as 1235.
                snapshotInfo.SnapshotBuildTime = (long)Math.Round((timePass2 - timePass1).TotalMilliseconds);
                snapshotInfo.SnapshotRows = queryInfo.NumberOfRows;

                // Exceptions rethrown from the ConstraintViolationException handler are not caught
                // by the general handler below, so the table is dropped only once on any failure.
                try
                {
                    Session.Save(snapshotInfo);
                }
                catch (ConstraintViolationException)
                {
                    // There may have been a race condition while saving a bookkeeping
                    // record.  That is *probably* not a problem, but may have become 
                    // an orphan table.  Delete it just to be extra safe.
                    DeleteSnapshotCore(snapshotInfo.SnapshotName);

                    // The record was not inserted, so another request saved a record for the same
                    // operator and context first. Our table is already dropped, so that record is
                    // re-read and its table is tested instead. The original exception is rethrown
                    // only if that table is unusable too.
                    if (Session.IsNewObject(snapshotInfo))
                    {
                        snapshotInfo = GetSnapshotInfo(queryContext, reportId);
                        if (!TestSnapshot(snapshotInfo, generateSnapshot: false, queryInfo: out queryInfo, transaction: out transaction))
                        {
                            throw;
                        }
                    }
                    else
                    {
                        throw;
                    }
                }
                catch
                {
                    // Something unexpected went wrong. Better cleanup this snapshot.
                    DeleteSnapshotCore(snapshotInfo.SnapshotName);
                    throw;
                }
            }

            // A non-null queryInfo means a snapshot table was either tested or just built.
            // Otherwise the core is run without generating, and the result is built from the query
            // type rather than from a snapshot table.
            var useSnapshot = queryInfo != null;

            // If not using a snapshot then we need to get back the queryInfo
            if (!useSnapshot)
            {
                GetQueryResultsCore(operatorId, queryContext, reportId, generate: false, options: options, queryInfo: ref queryInfo, transaction: ref transaction);
            }
            Ensure.MustExist("validQuery", queryInfo);

            return useSnapshot ? GetQuery(queryInfo.QueryType) : Conversion.CreateGenericList(queryInfo.QueryType, null).AsQueryable();
        }

        /// <summary>
        /// By default only generateAlways triggers regeneration. Derived managers can override this
        /// to use the existing record or generateAuto.
        /// </summary>
        protected virtual bool ShouldGenerateSnapshot(GalveTix.Compliance.Database.API.QuerySnapshot snapshotInfo, bool generateAlways, bool generateAuto)
        {
            return generateAlways;
        }

        /// <summary>
        /// Remove all snapshot tables that match the associated pattern in the database.
        /// </summary>
        protected void DeleteAllSnapshots(int operatorId, string queryContext, string excludeSnapshotName)
        {
            var filter = GetSnapshotName(operatorId.ToString(), queryContext, "%");

            var snapshots = SnapshotSession.ExecuteQuery(
                "SELECT name FROM sys.tables WITH (NOLOCK) WHERE name LIKE @SnapshotName AND modify_date < DATEADD(s, -10, GETDATE())",
                new[] { "SnapshotName" },
                new object[] { filter });

            foreach (var row in snapshots.ResultSet[0].Rows)
            {
                var name = (string)row.Values[0];
                if (name != excludeSnapshotName)
                {
                    DeleteSnapshotCore(name);
                }
            }
        }

        /// <summary>
        /// Delete a snapshot table if it exists in the databse.
        /// </summary>
        /// <param name="snapshotName">The table name to delete.</param>
        protected virtual void DeleteSnapshotCore(string snapshotName)
        {
            Ensure.ArgumentNotEmpty("snapshotName", snapshotName);

            try
            {
                using (LockSnapshotForWrite(snapshotName, false))
                {
                    // Doubling ']' keeps the name inside the bracketed identifier.
                    SnapshotSession.ExecuteNonQuery(string.Format("DROP TABLE [{0}]", snapshotName.Replace("]", "]]")));
                    SnapshotSession.ExplicitCommitTransaction();
                }
            }
            catch (Exception ex)
            {
                // Failures are logged, not thrown, because callers run this from catch blocks and
                // then rethrow their own exception.
                log.Warn(ex, "The table '{0}' could not be deleted and may become orphaned.", snapshotName);
            }
        }

        /// <summary>
        /// Get the XML Xdocument of the snapshot schema.
        /// </summary>
        /// <param name="modelType">The model type from returned from GetModelType.</param>
        /// <param name="options">The options passed to the derived snapshot manager.</param>
        /// <returns>Snapshot XML Xdocument that describes the shapshot type.</returns>
        protected virtual XDocument GetXmlFromType(Type modelType, TOptions options)
        {
            return CustomViewXml.GetXmlFromType(modelType: modelType, includePersistentOnly: true);
        }

        /// <summary>
        /// Builds a (dynamic) type from results of GetXmlFromType.
        /// Use this method to build a type from a saved shapshot.
        /// </summary>
        /// <param name="typeXml">The snapshot schema as XML.</param>
        /// <returns>A new type.</returns>
        protected virtual Type GetDynamicTypeFromXml(XDocument typeXml)
        {
            return CustomViewXml.GetDynamicTypeFromXml(typeXml);
        }

        /// <summary>
        /// Returns the connection string to query.
        /// </summary>
        /// <param name="connection">The connection string to return, "Live" (or empty) indicates live query, "DataWarehouse" indicates datawarehouse, anything else is a custom connection string.</param>
        /// <returns>Connection string.</returns>
        protected string GetQueryConnectionString(string connection)
        {
            if (connection == "Live" || string.IsNullOrEmpty(connection))
            {
                return DatabaseConnectionHelper.GetConnectionString();
            }
            else if (connection == "DataWarehouse")
            {
                return DatabaseConnectionHelper.GetFNMPDatawarehouseConnectionString();
            }
            // Any other value is returned as the connection string itself, and it must not be
            // empty.
            return Ensure.MustNotBeEmpty("Custom connection string", connection);
        }

        /// <summary>
        /// Create a snapstho table based on the specified model type and populating records via the bulk IDataReader interface asynchronously.
        /// </summary>
        /// <param name="reader">The data reader that will return data for the snapshot query.</param>
        /// <param name="sourceType">Type type of the object returned by the snapshot query.</param>
        /// <param name="destinationType">Type type of the object in the snapshot database.</param>
        /// <param name="inferFields">If true, infers the data types based on the IDataReader schema.</param>
        /// <param name="recycle">If true, recycle existing snapshot tables.</param>
        /// <param name="cancel">A cancellation token an optionally be passed, to request that the operation be cancelled.</param>
        /// <returns>An asynnchronous task holding the number of rows saved to the snapshot.</returns>
        protected async Task<long> MakeSnapshotAsync(IDataReader reader, Type sourceType, Type destinationType, bool inferFields, bool recycle, CancellationToken cancel)
        {
            // Sizes must be corrected before CreateTable so the new table gets them. With recycle
            // the existing columns keep their sizes.
            OptimizeColumns(SnapshotSession, destinationType, reader);

            var classInfo = SnapshotSession.GetClassInfo(destinationType);
            IDbTransaction transaction = null;

            // A recycled table is truncated under the write lock below instead of being created.
            if (!recycle)
            {
                SnapshotSession.CreateTable(destinationType);
            }

            try
            {
                using (transaction = LockSnapshotForWrite(classInfo.TableName, false))
                {
                    if (recycle)
                    {
                        SnapshotSession.ExecuteNonQuery(string.Format("TRUNCATE TABLE [{0}]", destinationType.Name));
                    }
                    log.Debug("Starting Async snapshot operation into {0}", classInfo.TableName);
                    // Code after this await does not resume on the captured context, so it must
                    // not depend on the request's HttpContext.
                    var numberOfRows = await SnapshotSession.SaveBulkAsync(destinationType, reader, cancel, false, inferFields: inferFields).ConfigureAwait(continueOnCapturedContext: false);
                    SnapshotSession.ExplicitCommitTransaction();
                    log.Info("Saved {0} rows to snapshot '{1}'.", numberOfRows, classInfo.TableName);
                    return numberOfRows;
                }
            }
            catch
            {
                // The table is dropped on any failure, including a recycled table that existed
                // before this call.
                DeleteSnapshotCore(classInfo.TableName);
                throw;
            }
        }

        /// <summary>
        /// Create a snapstho table based on the specified model type and populating records via the bulk IDataReader interface.
        /// </summary>
        /// <param name="reader">The data reader that will return data for the snapshot query.</param>
        /// <param name="sourceType">Type type of the object returned by the snapshot query.</param>
        /// <param name="destinationType">Type type of the object in the snapshot database.</param>
        /// <param name="inferFields">If true, infers the data types based on the IDataReader schema.</param>
        /// <param name="recycle">If true, recycle existing snapshot tables.</param>
        /// <returns>The number of rows saved to the snapshot.</returns>
        protected long MakeSnapshot(IDataReader reader, Type sourceType, Type destinationType, bool inferFields, bool recycle)
        {
            OptimizeColumns(SnapshotSession, destinationType, reader);

            var classInfo = SnapshotSession.GetClassInfo(destinationType);

            if (!recycle)
            {
                SnapshotSession.CreateTable(destinationType);
            }

            try
            {
                using (var transaction = LockSnapshotForWrite(classInfo.TableName, false))
                {
                    if (recycle)
                    {
                        SnapshotSession.ExecuteNonQuery(string.Format("TRUNCATE TABLE [{0}]", destinationType.Name));
                    }
                    var numberOfRows = SnapshotSession.SaveBulk(destinationType, reader, false, inferFields: inferFields);
                    SnapshotSession.ExplicitCommitTransaction();
                    log.Info("Saved {0} rows to snapshot '{1}'.", numberOfRows, classInfo.TableName);
                    return numberOfRows;
                }
            }
            catch
            {
                DeleteSnapshotCore(classInfo.TableName);
                throw;
            }
        }

        protected virtual void OptimizeColumns(XpoSession session, Type modelType, IDataReader reader = null)
        {
            if (SnapshotOptimizeEnabled && reader != null)
            {
                var columnInfo = reader.GetSchemaTable();
                if (columnInfo != null)
                {
                    var classInfo = session.GetClassInfo(modelType);
                    // Members with a blank mapping field are skipped. Two members sharing a
                    // mapping field make ToDictionary throw.
                    var props = classInfo.Members.Where(prop => !string.IsNullOrWhiteSpace(prop.MappingField)).ToDictionary(mem => mem.MappingField);

                    foreach (DataRow column in columnInfo.Rows)
                    {
                        XPMemberInfo prop;
                        // Column names are matched case-sensitively, and only string members are
                        // resized.
                        if (props.TryGetValue((string)column["ColumnName"], out prop) && prop.MemberType == typeof(string))
                        {
                            // Correct the string lengths of all XPO properties based on the actual length of the resulting column. This will prevent truncation issues.
                            var sizeAttr = (SizeAttribute)prop.FindAttributeInfo(typeof(SizeAttribute));

                            // Update the schema if size is missing or 'MAX'.
                            if (sizeAttr == null || sizeAttr.Size == -1)
                            {
                                prop.RemoveAttribute(typeof(SizeAttribute));
                                prop.AddAttribute(new SizeAttribute((int)column["ColumnSize"]));
                            }
                        }
                    }
                }
            }
        }

        protected virtual IQueryable GetQuery(Type queryType)
        {
            // Clearing the identity map makes the query return rows read from the table, not
            // objects cached by earlier loads in this session.
            SnapshotSession.DropIdentityMap();
            return SnapshotSession.Query(queryType);
        }

        protected int GetCurrentOperatorId()
        {
            return HttpContext.Current.Wrapper().GetOperatorID();
        }

        protected static string GetQueryContext(string queryContext, TOptions options = default(TOptions))
        {
            // Only null falls back to the request's controller settings context. An empty string
            // is not replaced and fails the check below.
            if (queryContext == null)
            {
                Ensure.NotNull("HttpContext.Current", HttpContext.Current);
                var context = HttpContext.Current.Wrapper();

                var controllerData = context.GetRequestItem<IControllerData>(items => items.ControllerData);
                if (controllerData != null)
                {
                    queryContext = controllerData.SettingsContext;
                }
            }

            Ensure.NotEmpty("queryContext", queryContext);
            return queryContext;
        }

        protected static string GetFullQueryContext(string queryContext, TOptions options = default(TOptions))
        {
            return "ctx://" + GetQueryContext(queryContext, options).Trim('/');
        }

        protected IDisposable StartTransaction(XpoSession session)
        {
            // No session, or one already inside a transaction, gets a no-op disposable so no
            // nested transaction is started.
            if (session == null || session.TransactionCount != 0)
            {
                return Disposable.Empty();
            }

            return session.DoDirtyReadTransaction(false);
        }

        protected virtual bool TestSnapshot(QuerySnapshot snapshotInfo, bool generateSnapshot, out QueryInfo queryInfo, out IDbTransaction transaction)
        {
            var snapshotExists = false;

            var queryInfoResult = new QueryInfo();
            IDbTransaction transactionResult = null;

            if (snapshotInfo != null)
            {
                // The stored schema XML rebuilds the type used to query the table.
                queryInfoResult.QueryType = GetDynamicTypeFromXml(XDocument.Parse(snapshotInfo.SnapshotSchema, LoadOptions.PreserveWhitespace));

                try
                {
                    transactionResult = LockSnapshotForRead(queryInfoResult.QueryType.Name, false);
                    // Reading one row proves the table exists and matches the rebuilt type. The
                    // row itself is discarded.
                    var query = GetQuery(queryInfoResult.QueryType).Take(1);

                    foreach(var result in query) { }

                    snapshotExists = true;
                }
                catch (Exception ex)
                {
                    // On success the lock transaction is handed to the caller still open. On
                    // failure it is rolled back here.
                    if (transactionResult != null)
                    {
                        transactionResult.Rollback();
                    }

                    log.Debug(ex, "The table '{0}' could not be found or has incorrect schema.", snapshotInfo.SnapshotName);
                }
            }

            // Both outputs are null unless the test passed.
            queryInfo = snapshotExists ? queryInfoResult : null;
            transaction = snapshotExists ? transactionResult : null;

            return snapshotExists;
        }

        protected bool TestFNMPSnapshotDatabaseConnection()
        {
            object result = null;
            result =  m_SnapshotSession.Value.Session.ExecuteScalar("SELECT DB_NAME()");
            // Only a DBNull result returns false. A failed connection throws instead.
            return result == DBNull.Value ? false : true;
        }

        protected IDbTransaction LockSnapshotForRead(string snapshotName, bool wait = true)
        {
            // Only going to read (select) from snapshot tables which are generated every time the query is run
            // Do not need to hold the transaction, commit it and free resources to improve performance
            SnapshotSession.CommitOnDispose = true;
            return SnapshotSession.DoTransactionWithTableLock(snapshotName, IsolationLevel.Unspecified, queryOverride: false, isNoLock:false, writeAccess: false, wait: wait);
        }

        protected IDbTransaction LockSnapshotForWrite(string snapshotName, bool wait = true)
        {
            return SnapshotSession.DoTransactionWithTableLock(snapshotName, IsolationLevel.Unspecified, queryOverride: false, isNoLock: false, writeAccess: true, wait: wait);
        }

        protected string GetSnapshotName(int operatorId, string queryContext)
        {
            // The "N" format gives 32 hex digits without hyphens, so every call yields a new name
            // that still matches the "%" filter in DeleteAllSnapshots.
            return GetSnapshotName(operatorId.ToString(), queryContext, Guid.NewGuid().ToString("N"));
        }

        protected class QueryInfo
        {
            public string SourceConnection { get; set; }
            /// <summary>
            /// Its Name doubles as the snapshot table name.
            /// </summary>
            public Type QueryType { get; set; }
            public long NumberOfRows { get; set; }
        }
    }
}
