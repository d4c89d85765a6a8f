using Welrotec.Common.Logging;
using Welrotec.Web.Core;
using Welrotec.Web.Data.ViewModels.OracleInstance;
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace Welrotec.Web.Logic.Services.OracleInstance
{
	/// <summary>
	/// Blu http Implementation of Oracle Option Client
	/// </summary>
	public class OracleInstanceOptionClient : IOracleInstanceOptionClient, IDisposable
	{
		private static readonly ILogger _logger = LogManager.GetLogger<OracleInstanceOptionClient>();
		private readonly ApiClientConfig _config;
		private readonly Func<HttpClientHandler> _handler;
		private readonly HttpClient _httpClient;
		private readonly RetryHandler _retryHandler;

		/// <summary>
		/// Initializes a new instance of the <see cref="OracleInstanceOptionClient"/> class.
		/// </summary>
		/// <param name="config">The Api Endpoint Configuraion</param>
		/// <param name="handler">The HTTP client handler.</param>
		/// <param name="retryHandler">The retry handler for polly to retry.</param>
		public OracleInstanceOptionClient(ApiClientConfig config, Func<HttpClientHandler> handler = null, RetryHandler retryHandler = null)
		{
			_config = config;
			_handler = handler ?? (() => new HttpClientHandler());
			// The handler factory is invoked only once. The single HttpClient is reused for every
			// request and retry and released in Dispose.
			_httpClient = new HttpClient(_handler());
			_retryHandler = retryHandler ?? new RetryHandler();
			// RequestTimeout is in milliseconds, so 5000 gives each attempt 5 seconds.
			_httpClient.Timeout = TimeSpan.FromMilliseconds(_config.RequestTimeout);
			_httpClient.DefaultRequestHeaders.Authorization =
				new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", _config.JsonWebToken);
		}

		/// <summary>
		/// Gets the addonss feature usage insformation.
		/// </summary>
		/// <param name="model">The model.</param>
		/// <returns>
		/// populated model
		/// </returns>
		/// <exception cref="System.ArgumentNullException">model;Argument cannot be null or empty</exception>
		public async Task<OracleInstanceOptionFeatureUsageModel> GetFeatureUsage(
			OracleOptionFeatureUsageApiModel model)
		{
			Ensure.ArgumentNotNull("model", model);
			Ensure.ArgumentNotNull("featureName", model.FeatureName);
			Ensure.ArgumentNotNull("instanceDetails", model.InstanceDetails);

			// Serialized once and reused for every attempt.
			var content = JsonConvert.SerializeObject(model);
			var url = _config.ServiceUrl;

			if (_logger.IsDebugEnabled)
				_logger.Debug("Sending http POST request to {0} with content: {1}", url, content);

			var response = _retryHandler.Execute(() =>
			{
				// A new request is built per attempt because an HttpRequestMessage cannot be sent
				// twice.
				var request = new HttpRequestMessage(HttpMethod.Post, url)
				{
					Content = new StringContent(content)
				};

				// Blocks on the send because RetryHandler.Execute takes a synchronous delegate.
				return _httpClient.SendAsync(request).Result;
			});

			var responseData = await response.Content.ReadAsStringAsync();
			var responseModel = Conversion.FromJSON<OracleInstanceOptionFeatureUsageModel>(responseData, true);
			// Set after deserialization, so the model carries the final status, even a retryable
			// one returned on the last attempt.
			responseModel.ResponseStatusCode = response.StatusCode;

			return responseModel;
		}

		/// <summary>
		/// Disposes the http Client.
		/// </summary>
		public void Dispose()
		{
			if (_httpClient != null)
				_httpClient.Dispose();
		}
	}
}
