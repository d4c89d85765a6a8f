/*
 * Reads the settings for calling an instance API endpoint: its address, a request timeout, a JSON
 * web token and a tenant switch. The endpoint counts as enabled only when the switch is on and the
 * address is set; the setters write back through the same indexer keys the getters read.
 */
using System;
using System.Configuration;

namespace Welrotec.Web.Logic.Configuration
{
    /// <summary>
    /// The <c>oracleInstanceApiEndpoint</c> element of the <c>welrotec.web</c> section.
    /// </summary>
    public class OracleInstanceApiEndpointConfigurationElement : ConfigurationElement, IOracleInstanceApiEndpointConfiguration
    {
        [ConfigurationProperty("endpointUri", DefaultValue = "")]
        public string EndpointUri
        {
            get { return (string)this["endpointUri"]; }
            set { this["endpointUri"] = value; }
        }

        /// <summary>
        /// The time a request may take, in milliseconds.
        /// </summary>
        [ConfigurationProperty("requestTimeout", DefaultValue = 30000)]
        public int RequestTimeout
        {
            get { return (int)this["requestTimeout"]; }
            set { this["requestTimeout"] = value; }
        }

        /// <summary>
        /// Defaults to empty when the attribute is absent.
        /// </summary>
        [ConfigurationProperty("jsonWebToken", DefaultValue = "")]
        public string JsonWebToken
        {
            get { return (string)this["jsonWebToken"]; }
            set { this["jsonWebToken"] = value; }
        }

        [ConfigurationProperty("tenantEnabled", DefaultValue = false)]
        public bool TenantEnabled
        {
            get { return (bool)this["tenantEnabled"]; }
            set { this["tenantEnabled"] = value; }
        }

        /// <summary>
        /// For example, tenantEnabled true with an empty endpointUri still returns false, and so
        /// does an address with the switch off.
        /// </summary>
        public bool IsEnabled()
        {
            return TenantEnabled && !String.IsNullOrEmpty(EndpointUri);
        }
    }
}
