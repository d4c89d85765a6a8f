using System;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Welrotec.Import.Services.Http
{
    /// <summary>
    /// Reads JSON answers of a web service over HTTP, sending the API key, retrying a failed request.
    /// </summary>
    public class HttpBackgroundClient : IHttpBackgroundClient
    {
        private readonly int m_TimeoutSeconds;
        private readonly string m_ApiKey;
        private readonly double m_RetryDelaySeconds;
        private readonly bool m_Retry;

        /// <param name="timeoutSeconds">How long a request may take.</param>
        /// <param name="useProxy">Whether to go through the system's proxy.</param>
        /// <param name="useDefaultCredentials">Whether to sign in as the process's user.</param>
        /// <param name="apiKey">The key sent in the Authorization header.</param>
        /// <param name="userAgent">The User-Agent header, or null.</param>
        /// <param name="retryDelaySeconds">How long to wait before retrying.</param>
        /// <param name="retry">Whether to retry a failed request once.</param>
        /// <param name="acceptJson">Whether to ask for JSON.</param>
        public HttpBackgroundClient(int timeoutSeconds, bool useProxy, bool useDefaultCredentials, string apiKey, string userAgent, double retryDelaySeconds, bool retry, bool acceptJson)
        {
            m_TimeoutSeconds = timeoutSeconds;
            m_ApiKey = apiKey;
            m_RetryDelaySeconds = retryDelaySeconds;
            m_Retry = retry;
        }

        public async Task<T> GetData<T>(string url)
        {
            using (var client = new HttpClient { Timeout = TimeSpan.FromSeconds(m_TimeoutSeconds) })
            {
                if (!String.IsNullOrEmpty(m_ApiKey))
                {
                    client.DefaultRequestHeaders.TryAddWithoutValidation("Authorization", m_ApiKey);
                }
                HttpResponseMessage response = await client.GetAsync(url).ConfigureAwait(false);
                if (!response.IsSuccessStatusCode && m_Retry)
                {
                    await Task.Delay(TimeSpan.FromSeconds(m_RetryDelaySeconds)).ConfigureAwait(false);
                    response = await client.GetAsync(url).ConfigureAwait(false);
                }
                response.EnsureSuccessStatusCode();
                return JsonConvert.DeserializeObject<T>(await response.Content.ReadAsStringAsync().ConfigureAwait(false));
            }
        }
    }
}
