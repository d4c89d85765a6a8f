/*
 * Reads the address of one configured endpoint and reports the endpoint enabled exactly when that
 * address is set.
 */
using System;
using System.Configuration;

namespace Welrotec.Web.Logic.Configuration
{
    /// <summary>
    /// The <c>flexAuthEndpoint</c> element of the <c>welrotec.web</c> section.
    /// </summary>
    public class FlexAuthEndpointConfigurationElement : ConfigurationElement, IFlexAuthEndpointConfiguration
    {
        [ConfigurationProperty("endpointUri", DefaultValue = "")]
        public string EndpointUri
        {
            get { return (string)this["endpointUri"]; }
            set { this["endpointUri"] = value; }
        }

        /// <summary>
        /// Returns false both for an absent attribute, which defaults to empty, and for an empty
        /// one.
        /// </summary>
        public bool IsEnabled()
        {
            return !String.IsNullOrEmpty(EndpointUri);
        }
    }
}
