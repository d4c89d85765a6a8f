using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Globalization;
using System.Threading.Tasks;
using System.Threading;
using Welrotec.Common.Logging;
using Welrotec.Web.Core;
using Welrotec.Web.Core.Models;
using Welrotec.Web.Core.Persistence;
using Welrotec.Web.Logic.Configuration;
using GalveTix.Compliance.Database.API;
using System.ComponentModel.DataAnnotations;
using Welrotec.Web.Logic.Persistence;
using GalveTix.Compliance.Logic.Core.API;
using GalveTix.Compliance.Logic.Core.API.CustomView;
using GalveTix.Database.Xpo;

namespace Welrotec.Web.Logic.Persistence
{
	/// <summary>
	/// Class ReportSnapshotManager.
	/// </summary>
	public class ReportSnapshotManager : ReportSnapshotManagerBase
	{
		private static readonly ILogger log = LogManager.GetLogger<ReportSnapshotManager>();

		private Func<string, IPartitionedDatabaseSession> m_SourceDatabaseSession;

		/// <summary>
		/// Initializes a new instance of the <see cref="ReportSnapshotManager" /> class.
		/// </summary>
		/// <param name="config">The configuration.</param>
		/// <param name="databaseLayer">The database layer.</param>
		/// <param name="snapshotSession">The session to the snapshot database.</param>
		/// <param name="sourceDatabaseSession">The factory for sessions to a source database.</param>
		public ReportSnapshotManager(IWebUIConfiguration config, IComplianceDatabaseLayer databaseLayer, Lazy<ISnapshotDatabaseSession> snapshotSession, Func<string, IPartitionedDatabaseSession> sourceDatabaseSession) : base(config, databaseLayer, snapshotSession)
		{
			m_SourceDatabaseSession = sourceDatabaseSession;
		}

		/// <summary>
		/// Gets the results.
		/// </summary>
		/// <param name="sql">The SQL statement.</param>
		/// <param name="columnMapping">The column mapping.</param>
		/// <param name="queryParams">The query parameters.</param>
		/// <param name="generateAlways">if set to <c>true</c> [generate always].</param>
		/// <param name="generateAuto">if set to <c>true</c> [generate automatic].</param>
		/// <param name="generateTest">if set to <c>true</c> [generate test].</param>
		/// <param name="rowLimit">The maximum number of rows.</param>
		/// <param name="queryContext">The query context.</param>
		/// <returns>List of results.</returns>
		/// <exception cref="System.ArgumentNullException">sql</exception>
		public IEnumerable GetReportResults(string sql, CustomViewColumnMappingCollection columnMapping, object queryParams = null, bool generateAlways = false, bool generateAuto = false, bool generateTest = true, int? rowLimit = null, string queryContext = null)
		{
			Ensure.ArgumentNotNull(nameof(sql), sql);
			return GetQueryResults(queryContext, null,generateAlways, generateAuto, generateTest, new QuerySnapshotOptions
			{
				Sql = sql,
				QueryParams = queryParams,
				RowLimit = rowLimit,
				ColumnMapping = columnMapping
			});
		}

		/// <summary>
		/// Tests the snapshot database connection.
		/// Calls base to test the snapshot with no schema.
		/// </summary>
		/// <returns>The result of the base connection test.</returns>
		public bool TestFNMPSnapshotDatabaseConnection()
		{
			return base.TestFNMPSnapshotDatabaseConnection();
		}
		/// <summary>
		/// Gets the schema of the results.
		/// </summary>
		/// <param name="sql">The SQL.</param>
		/// <param name="columnMapping">The column mapping.</param>
		/// <returns>System.Collections.IEnumerable.</returns>
		/// <exception cref="System.ArgumentNullException">sql</exception>
		public IEnumerable GetReportSchema(string sql, CustomViewColumnMappingCollection columnMapping)
		{
			Ensure.ArgumentNotNull(nameof(sql), sql);
			QueryInfo info = null;
			IDbTransaction transaction = null;
			// This runs under the "Schema" context with no extra parameters, row limit or
			// generation flags.
			GetQueryResultsCore(GetCurrentOperatorId(), "Schema" ,null, false, 
				new QuerySnapshotOptions
				{
					Sql = sql,				
					ColumnMapping = columnMapping
				}, 
			    ref info, ref transaction);
			// GetQueryResultsCore fills info through the ref parameter; only its QueryType is used
			// here to shape the result.
			return Conversion.CreateGenericList(info.QueryType, null);
		}

		/// <summary>
		/// Builds the parameter set shared by the sync and async readers and opens a transaction on
		/// the source database. The caller owns the returned transaction and must dispose it.
		/// </summary>
		private void PrepareReaderSession(string connectionString, QuerySnapshotOptions options, out XpoSession sourceSession, out IDisposable transaction, out SortedList<string, object> finalParams)
		{
			var currency = CurrencyHelper.LoadCurrency(DatabaseLayer, null);

			finalParams = new SortedList<string, object>();
			finalParams.Add("OperatorID", GetCurrentOperatorId());
			// Falls back to currency ID 1 when no currency is loaded.
			finalParams.Add("CurrencyID", currency != null ? currency.CurrencyID : 1);
			// -1 is passed when no row limit is given.
			finalParams.Add("RowLimit", options.RowLimit ?? -1);
			// default value
			finalParams.Add("SearchText", string.Empty);

			foreach (var pair in options.QueryParams.GetObjectValues())
			{
				var value = pair.Value;
				var sqlConvertible = value as ISqlConvertible;
				if (sqlConvertible != null)
				{
					value = sqlConvertible.ToSqlValue();
					// Null and primitive SQL values are bound as they are; any other value is
					// split into one parameter per property.
					if ((value == null) || (value.GetType().IsPrimitiveType()))
					{
						// The indexer is used so that caller values replace the defaults above,
						// such as RowLimit or SearchText.
						finalParams[pair.Key] = value;
					}
					else 
					{
						var propValues = value.GetObjectValues();
						if (propValues != null)
						{
							foreach (var val in propValues)
							{
								// Flattened properties are added as "Key_Property" (for example
								// "Period" with property "Start" becomes "Period_Start"). Add
								// throws ArgumentException if that name already exists.
								finalParams.Add(string.Format(CultureInfo.InvariantCulture, "{0}_{1}", pair.Key, val.Key), val.Value);
							}
						}
					}
				}
				else if (value != null && value.GetType().IsCollection())
				{
					// Collections are passed as one space-separated string, e.g. [3, 5, 8] becomes
					// "3 5 8".
					finalParams[pair.Key] = string.Join(" ", ((IEnumerable)value).Cast<object>());
				}
				else if (value != null && value.GetType().IsEnum)
				{
					// Unboxing to int requires the enum's underlying type to be int.
					finalParams[pair.Key] = (int)value;
				}
				else
				{
					finalParams[pair.Key] = value;
				}
			}

			var sqlSession = m_SourceDatabaseSession(connectionString);
			sourceSession = sqlSession.Session;
			transaction = StartTransaction(sourceSession);
		}
		/// <summary>
		/// Executes the reader.
		/// </summary>
		/// <param name="connectionString">The connection string.</param>
		/// <param name="sql">The SQL.</param>
		/// <param name="options">The options.</param>
		/// <param name="cancel">The cancel.</param>
		/// <returns>Task&lt;IDisposable&gt;.</returns>
		protected async override Task<Tuple<IDisposable, IDataReader>> ExecuteReaderAsync(string connectionString, string sql, QuerySnapshotOptions options, CancellationToken cancel)
		{
			XpoSession sourceSession;
			IDisposable transaction;
			SortedList<string, object> sourceParams;
			PrepareReaderSession(connectionString, options, out sourceSession, out transaction, out sourceParams);

			var reader = await sourceSession.GetReaderFromSqlAsync(sql, cancel, sourceParams).ConfigureAwait(false);
			// The transaction is returned with the reader so the caller can dispose it once the
			// reader has been consumed.
			return new Tuple<IDisposable, IDataReader>(transaction, reader);
		}

		protected override IDisposable ExecuteReader(string connectionString, string sql, QuerySnapshotOptions options, out IDataReader reader)
		{
			XpoSession sourceSession;
			IDisposable transaction;
			SortedList<string, object> sourceParams;
			PrepareReaderSession(connectionString, options, out sourceSession, out transaction, out sourceParams);
			reader = sourceSession.GetReaderFromSql(sql, sourceParams);
			return transaction;
		}
	}
}
