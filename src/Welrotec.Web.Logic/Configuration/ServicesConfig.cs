/*
 * Connection settings for one service: its URL and an API key, either plain or encrypted.
 */
namespace Welrotec.Web.Logic.Configuration
{
    public class ServicesConfig
    {
        public string ServiceUrl { get; set; }

        public string ApiKey { get; set; }

        public string EncryptedApiKey { get; set; }
    }
}
