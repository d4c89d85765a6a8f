/*
 * Defines the root configuration section: four child elements, several interface and reporting
 * settings, and helpers that build portal URLs from configured base addresses. Each child element
 * is exposed both as its concrete type and, through the interface, as its interface type, and both
 * return the same object. The URL helpers read the configured strings at each call.
 */
using System;
using System.Configuration;

namespace Welrotec.Web.Logic.Configuration
{
    /// <summary>
    /// The root configuration section of the web application, <c>welrotec.web</c>.
    /// </summary>
    public class WebConfigurationSection : ConfigurationSection, IWebConfiguration, IWebUIConfiguration
    {
        [ConfigurationProperty("dataImport")]
        public DataImportConfigurationElement DataImport
        {
            get { return (DataImportConfigurationElement)this["dataImport"]; }
        }

        [ConfigurationProperty("signOn")]
        public SignOnConfigurationElement SignOn
        {
            get { return (SignOnConfigurationElement)this["signOn"]; }
        }

        [ConfigurationProperty("oracleInstanceApiEndpoint")]
        public OracleInstanceApiEndpointConfigurationElement OracleInstanceApiEndpoint
        {
            get { return (OracleInstanceApiEndpointConfigurationElement)this["oracleInstanceApiEndpoint"]; }
        }

        [ConfigurationProperty("flexAuthEndpoint")]
        public FlexAuthEndpointConfigurationElement FlexAuthEndpoint
        {
            get { return (FlexAuthEndpointConfigurationElement)this["flexAuthEndpoint"]; }
        }

        /// <summary>
        /// The interface member returns the same element as the public property; callers holding
        /// the interface see only the interface type.
        /// </summary>
        IDataImportConfiguration IWebConfiguration.DataImport
        {
            get { return DataImport; }
        }

        ISignOnConfiguration IWebConfiguration.SignOn
        {
            get { return SignOn; }
        }

        IOracleInstanceApiEndpointConfiguration IWebConfiguration.OracleInstanceApiEndpoint
        {
            get { return OracleInstanceApiEndpoint; }
        }

        IFlexAuthEndpointConfiguration IWebConfiguration.FlexAuthEndpoint
        {
            get { return FlexAuthEndpoint; }
        }

        /// <summary>
        /// On unless the attribute is set to false; it is the only flag of the section that
        /// defaults to true.
        /// </summary>
        [ConfigurationProperty("enableUnsavedChangesWarning", DefaultValue = true)]
        public bool EnableUnsavedChangesWarning
        {
            get { return (bool)this["enableUnsavedChangesWarning"]; }
        }

        [ConfigurationProperty("sapPortalUrl", DefaultValue = "")]
        public string SAPPortalUrl
        {
            get { return (string)this["sapPortalUrl"]; }
        }

        [ConfigurationProperty("simulationsPortalUrl", DefaultValue = "")]
        public string SimulationsPortalUrl
        {
            get { return (string)this["simulationsPortalUrl"]; }
        }

        [ConfigurationProperty("businessIntelligencePortalInterfaceUrl", DefaultValue = "")]
        public string BusinessIntelligencePortalInterfaceUrl
        {
            get { return (string)this["businessIntelligencePortalInterfaceUrl"]; }
        }

        [ConfigurationProperty("businessIntelligencePortalAuthUrl", DefaultValue = "")]
        public string BusinessIntelligencePortalAuthUrl
        {
            get { return (string)this["businessIntelligencePortalAuthUrl"]; }
        }

        [ConfigurationProperty("enableStickyMenu", DefaultValue = false)]
        public bool EnableStickyMenu
        {
            get { return (bool)this["enableStickyMenu"]; }
        }

        [ConfigurationProperty("enableStickyGrids", DefaultValue = false)]
        public bool EnableStickyGrids
        {
            get { return (bool)this["enableStickyGrids"]; }
        }

        /// <summary>
        /// The time in seconds that a report's query may take.
        /// </summary>
        [ConfigurationProperty("reportTimeoutSeconds", DefaultValue = 600)]
        public int ReportTimeoutSeconds
        {
            // Falls back to 600 seconds, ten minutes, when the attribute is absent.
            get { return (int)this["reportTimeoutSeconds"]; }
        }

        /// <summary>
        /// Whether reports are generated asynchronously.
        /// </summary>
        [ConfigurationProperty("reportAsyncEnabled", DefaultValue = false)]
        public bool IsReportAsyncEnabled
        {
            get { return (bool)this["reportAsyncEnabled"]; }
        }

        [ConfigurationProperty("gtmContainerId", DefaultValue = "")]
        public string GtmContainerId
        {
            get { return (string)this["gtmContainerId"]; }
        }

        /// <summary>
        /// Joins the configured portal base with the path through CombineUrl; an unset base, which
        /// defaults to empty, yields a result that starts with a slash.
        /// </summary>
        public string GetSAPPortalUrl(string path)
        {
            return CombineUrl(SAPPortalUrl, path);
        }

        /// <summary>
        /// Same join as the method above, using the simulations portal base.
        /// </summary>
        public string GetSimulationsPortalUrl(string path)
        {
            return CombineUrl(SimulationsPortalUrl, path);
        }

        /// <summary>
        /// True only when both the interface URL and the auth URL are non-empty; one alone is not
        /// enough.
        /// </summary>
        public bool IsCognosConfigured()
        {
            return !String.IsNullOrEmpty(BusinessIntelligencePortalInterfaceUrl) && !String.IsNullOrEmpty(BusinessIntelligencePortalAuthUrl);
        }

        /// <summary>
        /// With no extra parameters the interface URL is returned unchanged. Otherwise they are
        /// appended after '?', or after '&amp;' if the URL already holds a '?'. For example, base
        /// x?a=1 with b=2 gives x?a=1&amp;b=2, and base x with b=2 gives x?b=2.
        /// </summary>
        public string GetBusinessIntelligencePortalInterfaceUrl(string additionalQueryStringParameters = null)
        {
            if (String.IsNullOrEmpty(additionalQueryStringParameters))
            {
                return BusinessIntelligencePortalInterfaceUrl;
            }
            return BusinessIntelligencePortalInterfaceUrl + (BusinessIntelligencePortalInterfaceUrl.Contains("?") ? "&" : "?") + additionalQueryStringParameters;
        }

        /// <summary>
        /// Trims every trailing slash from the base and every leading slash from the path, then
        /// joins them with exactly one slash; a null path counts as empty. For example, base a//
        /// with path //b gives a/b, and a null path gives a/.
        /// </summary>
        private static string CombineUrl(string baseUrl, string path)
        {
            return baseUrl.TrimEnd('/') + "/" + (path ?? String.Empty).TrimStart('/');
        }
    }
}
