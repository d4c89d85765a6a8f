/*
 * Reads the sign-on settings: whether an unknown operator is created, an account address, and the
 * address, user, password and partner code used for account synchronization. Every property here
 * is read-only and falls back to its declared default when the attribute is absent, so a missing
 * element yields false and empty strings.
 */
using System.Configuration;

namespace Welrotec.Web.Logic.Configuration
{
    /// <summary>
    /// The <c>signOn</c> element of the <c>welrotec.web</c> section.
    /// </summary>
    public class SignOnConfigurationElement : ConfigurationElement, ISignOnConfiguration
    {
        /// <summary>
        /// Off unless the attribute is set to true.
        /// </summary>
        [ConfigurationProperty("createUnknownOperator", DefaultValue = false)]
        public bool CreateUnknownOperator
        {
            get { return (bool)this["createUnknownOperator"]; }
        }

        /// <summary>
        /// Empty when absent, so callers see an empty string rather than null.
        /// </summary>
        [ConfigurationProperty("accountUri", DefaultValue = "")]
        public string AccountUri
        {
            get { return (string)this["accountUri"]; }
        }

        [ConfigurationProperty("accountSyncUri", DefaultValue = "")]
        public string AccountSyncUri
        {
            get { return (string)this["accountSyncUri"]; }
        }

        [ConfigurationProperty("accountSyncUser", DefaultValue = "")]
        public string AccountSyncUser
        {
            get { return (string)this["accountSyncUser"]; }
        }

        [ConfigurationProperty("accountSyncPassword", DefaultValue = "")]
        public string AccountSyncPassword
        {
            get { return (string)this["accountSyncPassword"]; }
        }

        [ConfigurationProperty("accountSyncPartnerCode", DefaultValue = "")]
        public string AccountSyncPartnerCode
        {
            get { return (string)this["accountSyncPartnerCode"]; }
        }
    }
}
