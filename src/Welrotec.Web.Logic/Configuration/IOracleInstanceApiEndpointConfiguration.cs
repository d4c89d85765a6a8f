namespace Welrotec.Web.Logic.Configuration
{
    /// <summary>
    /// A group of settings querying the Oracle SaaS Instance API
    /// </summary>
    public interface IOracleInstanceApiEndpointConfiguration
    {
        string EndpointUri { get; set; }

        int RequestTimeout { get; set; }

        string JsonWebToken { get; set; }

        bool TenantEnabled { get; set; }
        /// <summary>
        /// Enablement is a method, kept as a separate member from the settable TenantEnabled flag.
        /// </summary>
        bool IsEnabled();


    }
}
