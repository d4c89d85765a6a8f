using Welrotec.Web.Logic.Configuration;

namespace Welrotec.Web.Logic
{
	/// <summary>
	/// Class that provides configuration for the Api end points.
	/// </summary>
	public class ApiClientConfig
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ApiClientConfig" /> class.
		/// </summary>
		public ApiClientConfig() { }

		/// <summary>
		/// Initializes a new instance of the <see cref="ApiClientConfig" /> class.
		/// </summary>
		/// <param name="config">The configuration.</param>
		public ApiClientConfig(IOracleInstanceApiEndpointConfiguration config)
		{
			// Values are copied once here, so later changes to the configuration object are not
			// seen. A null config throws on this line.
			ServiceUrl = config.EndpointUri;
			// OracleInstanceOptionClient reads this as milliseconds, so 30000 means a 30 second
			// timeout.
			RequestTimeout = config.RequestTimeout;
			JsonWebToken = config.JsonWebToken;
		}

		/// <summary>
		/// Gets or sets the service URL.
		/// </summary>
		/// <value>
		/// The service URL.
		/// </value>
		public string ServiceUrl { get; set; }

		/// <summary>
		/// Gets or sets the request timeout.
		/// </summary>
		/// <value>
		/// The request timeout.
		/// </value>
		public int RequestTimeout { get; set; }

		/// <summary>
		/// Gets or sets the json web token.
		/// </summary>
		/// <value>
		/// The json web token.
		/// </value>
		public string JsonWebToken { get; set; }
	}
}
