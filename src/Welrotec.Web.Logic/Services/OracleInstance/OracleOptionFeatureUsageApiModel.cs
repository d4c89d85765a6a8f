using Welrotec.Web.Core;
using Newtonsoft.Json;
using System;

namespace Welrotec.Web.Logic.Services.OracleInstance
{
	/// <summary>
	/// Represents the deserialized result of POST OracleInstaceOptionFeatureUsage API call.
	/// </summary>
	public class OracleOptionFeatureUsageApiModel
	{
		/// <summary>
		/// Gets or sets the name of the feature.
		/// </summary>
		/// <value>
		/// The name of the feature.
		/// </value>
		[JsonProperty("feature_name")]
		public string FeatureName { get; set; }

		/// <summary>
		/// Gets or sets the instance details.
		/// </summary>
		/// <value>
		/// The instance details.
		/// </value>
		[JsonProperty("instance_details")]
		public InstanceDetails InstanceDetails { get; set; }

		/// <summary>
		/// Gets or sets the ui culture.
		/// </summary>
		/// <value>
		/// The ui culture.
		/// </value>
		[JsonProperty("ui_culture")]
		public string UiCulture { get; set; }

		/// <summary>
		/// Gets or sets the culture.
		/// </summary>
		/// <value>
		/// The culture.
		/// </value>
		[JsonProperty("culture")]
		public string Culture { get; set; }
	}

	/// <summary>
	/// Represents the Instance Details to get feature usage.
	/// </summary>
	public class InstanceDetails
	{
		/// <summary>
		/// Gets or sets the name of the database.
		/// </summary>
		/// <value>
		/// The name of the database.
		/// </value>
		[JsonProperty("db_name")]
		public string DatabaseName { get; set; }

		/// <summary>
		/// Gets or sets the name of the host.
		/// </summary>
		/// <value>
		/// The name of the host.
		/// </value>
		[JsonProperty("host_name")]
		public string HostName { get; set; }

		/// <summary>
		/// Gets or sets the name of the instance.
		/// </summary>
		/// <value>
		/// The name of the instance.
		/// </value>
		[JsonProperty("instance_name")]
		public string InstanceName { get; set; }

		/// <summary>
		/// Gets or sets the scan date.
		/// </summary>
		/// <value>
		/// The scan date.
		/// </value>
		[JsonProperty("scan_date")]
		[JsonConverter(typeof(Iso8601DateConverter))]
		public DateTime? ScanDate { get; set; }

		/// <summary>
		/// Gets or sets the tenant uid.
		/// </summary>
		/// <value>
		/// The tenant uid.
		/// </value>
		[JsonProperty("tenant_uid")]
		public string TenantUID { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether [used in inventory].
		/// </summary>
		/// <value>
		///   <c>true</c> if [used in inventory]; otherwise, <c>false</c>.
		/// </value>
		[JsonProperty("used_inventory")]
		public bool UsedInInventory { get; set; }
	}
}
