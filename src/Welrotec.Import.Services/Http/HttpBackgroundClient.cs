using System;
using System.Net.Http;
using System.Net.Http.Headers;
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
        private readonly bool m_UseProxy;
        private readonly bool m_UseDefaultCredentials;
        private readonly string m_ApiKey;
        private readonly string m_UserAgent;
        private readonly double m_RetryDelaySeconds;
        private readonly bool m_Retry;
        private readonly bool m_AcceptJson;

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
            m_UseProxy = useProxy;
            m_UseDefaultCredentials = useDefaultCredentials;
            m_ApiKey = apiKey;
            m_UserAgent = userAgent;
            m_RetryDelaySeconds = retryDelaySeconds;
            m_Retry = retry;
            m_AcceptJson = acceptJson;
        }

        public async Task<T> GetData<T>(string url)
        {
            var handler = new HttpClientHandler { UseProxy = m_UseProxy, UseDefaultCredentials = m_UseDefaultCredentials };
            using (var client = new HttpClient(handler) { Timeout = TimeSpan.FromSeconds(m_TimeoutSeconds) })
            {
                if (!String.IsNullOrEmpty(m_ApiKey))
                {
                    client.DefaultRequestHeaders.TryAddWithoutValidation("Authorization", m_ApiKey);
                }
                if (!String.IsNullOrEmpty(m_UserAgent))
                {
                    client.DefaultRequestHeaders.TryAddWithoutValidation("User-Agent", m_UserAgent);
                }
                if (m_AcceptJson)
                {
                    client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                }
                HttpResponseMessage response = await client.GetAsync(url).ConfigureAwait(false);
                if (!response.IsSuccessStatusCode && m_Retry)
                {
                    response.Dispose();
                    await Task.Delay(TimeSpan.FromSeconds(m_RetryDelaySeconds)).ConfigureAwait(false);
                    response = await client.GetAsync(url).ConfigureAwait(false);
                }
                using (response)
                {
                    response.EnsureSuccessStatusCode();
                    return JsonConvert.DeserializeObject<T>(await response.Content.ReadAsStringAsync().ConfigureAwait(false));
                }
            }
        }
    }
}
