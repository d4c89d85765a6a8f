using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics.CodeAnalysis;

using DevExpress.Xpo.Metadata;

using Welrotec.Common.Logging;
using Welrotec.Web.Core;
using Welrotec.Web.Logic.Configuration;

using GalveTix.Compliance.Database.API;
using GalveTix.Database.Xpo;


namespace Welrotec.Web.Logic.Persistence
{
    /// <summary>Snapshot manager for reporting framework data that lives outside of compliance shard databases.</summary>
    /// <typeparam name="TModel">The type of report item.</typeparam>
    public class ReportExternalSnapshotManager<TModel> : ReportSnapshotManagerBase
    {
        /// <summary>Defines a factory method for obtaining instances of the snapshot manager.</summary>
        /// <param name="reportDataCallback">Callback that return the dataset to be snapshot.</param>
        /// <returns>A new instance of <see cref="ReportExternalSnapshotManager{TModel}"/>.</returns>
        public delegate ReportExternalSnapshotManager<TModel> Factory(
            Func<IEnumerable<TModel>> reportDataCallback);

        /// <summary>Logger for this type.</summary>
        private static readonly ILogger log = LogManager.GetLogger<ReportExternalSnapshotManager<TModel>>();

        /// <summary>Initialises a new instance of the <see cref="ReportExternalSnapshotManager{TModel}"/> class.</summary>
        /// <param name="config">Web UI configuration.</param>
        /// <param name="databaseLayer">Database layer to be used for queries.</param>
        /// <param name="snapshotSession">The snapshot session.</param>
        /// <param name="reportDataCallback">Callback that return the dataset to be snapshot.</param>
        public ReportExternalSnapshotManager(
            IWebUIConfiguration config,
            IComplianceDatabaseLayer databaseLayer,
            Lazy<ISnapshotDatabaseSession> snapshotSession,
            Func<IEnumerable<TModel>> reportDataCallback)
            : base(config, databaseLayer, snapshotSession)
        {
            // A null callback fails at construction, so ExecuteReader can invoke it without a
            // check.
            Ensure.ArgumentNotNull("reportDataCallback", reportDataCallback);

            // The callback runs again on every ExecuteReader call, so each snapshot re-evaluates
            // the data set.
            m_ReportDataCallback = reportDataCallback;
        }

        /// <summary> Type of data to be snapshot. </summary>
        private Func<IEnumerable<TModel>> m_ReportDataCallback;

        /// <inheritdoc/>
        [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope",
            Justification = "The returned data reader will manage the connection that we created and so will be responsible for disposing it.")]
        protected override IDisposable ExecuteReader(string connectionString, string sql, QuerySnapshotOptions options, out IDataReader reader)
        {
            // Retrieve the data from the lambda.
            IEnumerable<TModel> content = m_ReportDataCallback();

            // Get the XPO class info so we can fetch property values.
            XPClassInfo ci = SnapshotSession.GetClassInfo<TModel>();

            // Wrap our data content in an IDataReader.
            reader = new ObjectDataReader(content, ci);

            // connectionString and sql are not used, because the rows come from the callback. No
            // connection is opened, so a no-op disposable is returned.
            return Disposable.Empty();
        }
    }
}
