/*
 * Builds an Oracle option feature-usage model from database rows rather than an HTTP call.
 * GetFeatureUsage runs a stored procedure for one instance and option title, turns each returned
 * row into an evidence entry, combines the rows' Used flags into one overall flag, and records
 * host details once per host name. A null or empty result gives a model carrying only a NotFound
 * status.
 */
using Welrotec.Common.Logging;
using Welrotec.Web.Core;
using Welrotec.Web.Data.ViewModels.OracleInstance;
using GalveTix.Compliance.Database.API;
using GalveTix.Database.API;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;

namespace Welrotec.Web.Logic.Services.OracleInstance
{
	/// <summary>
	/// DB implementation of Oracle Option DB Client
	/// </summary>
	public class OracleInstanceOptionDBClient : LogicServiceBase<IOracleInstanceService>, IOracleInstanceOptionDBClient, IDisposable
	{
		private static readonly ILogger _logger = LogManager.GetLogger<OracleInstanceOptionClient>();
		private IComplianceDatabaseLayer m_dbLayer;

		/// <summary>
		/// Initializes a new instance of the <see cref="OracleInstanceOptionDBClient" /> class.
		/// </summary>
		/// <param name="databaseLayer">The database layer.</param>
		public OracleInstanceOptionDBClient(IComplianceDatabaseLayer databaseLayer)
			: base(databaseLayer)
		{
			Ensure.ArgumentNotNull("database layer", databaseLayer);
			m_dbLayer = databaseLayer;
		}

		/// <summary>
		/// Gets the addonss feature usage insformation.
		/// </summary>
		/// <param name="instanceId">The instance identifier.</param>
		/// <param name="optionSoftwareTitleId">The option software title identifier.</param>
		/// <returns></returns>
		public OracleInstanceOptionFeatureUsageModel GetFeatureUsage(int instanceId, int optionSoftwareTitleId)
		{
			var tokenDBObjects = m_dbLayer.Procedures.GetOracleFeatureEvidences(instanceId, optionSoftwareTitleId);
			OracleInstanceOptionFeatureUsageModel response;

			if (tokenDBObjects != null && tokenDBObjects.Count > 0)
			{
				var usage = false;
				var evidences = new List<OracleInstanceOptionFeatureUsageDataModelEvidence>();
				var hostInformation = new Dictionary<string, HostInfo>();

				foreach (DatabaseObject tokenDBObject in tokenDBObjects)
				{
					// The overall flag turns true once any row is used; after that the || skips
					// reading Used here, though the evidence entry below still reads it.
					usage = usage || (bool)tokenDBObject["Used"];
					var msgParams = new List<string>();

					// Value1 to Value5 are read in order and DBNull columns are dropped, so a row
					// with Value2 null and Value3 set yields an array where Value3 sits at index
					// 1.
					for (int i = 1; i <= 5; i++)
					{
						var val = tokenDBObject["Value" + i];

						if (val != DBNull.Value)
						{
							msgParams.Add((string)val);
						}
					}

					evidences.Add(new OracleInstanceOptionFeatureUsageDataModelEvidence()
					{
						IsUsed = (bool)tokenDBObject["Used"],
						Key = (string)tokenDBObject["Key"],
						MessageKey = (string)tokenDBObject["MessageKey"],
						MessageParameters = msgParams.ToArray()
					});

					var hostKey = (string)tokenDBObject["HostName"];

					// Only the first row for a host name sets its IsLocal and ScanDate; later rows
					// for that host are skipped, which also keeps Add from throwing on a duplicate
					// key.
					if (!hostInformation.ContainsKey(hostKey))
					{
						hostInformation.Add(hostKey, new HostInfo
						{
							IsLocal = (bool)tokenDBObject["IsLocal"],
							ScanDate = (DateTime)tokenDBObject["ScanDate"]
						});
					}
				}

				// FeatureName is read from the first row alone.
				response = new OracleInstanceOptionFeatureUsageModel()
				{
					ResponseStatusCode = HttpStatusCode.OK,
					FeatureName = (string)tokenDBObjects[0]["FeatureName"],
					IsUsed = usage,
					Evidences = evidences.ToArray(),
					HostInformation = hostInformation
				};
			}
			else
			{
				response = new OracleInstanceOptionFeatureUsageModel()
				{
					ResponseStatusCode = HttpStatusCode.NotFound
				};
			}

			return response;
		}
	}
}
