using GalveTix.Compliance.Security.Sso;

namespace Welrotec.Web.Logic.Configuration
{
    /// <summary>
    /// Configuration settings for SingleSignOn
    /// Augments ISignOnConfigCore
    /// </summary>
    public interface ISignOnConfiguration : ISignOnConfigCore
    {
        /// <summary>
        /// Every member here is get-only, so consumers can read sign-on settings but cannot change
        /// them, unlike the settable endpoint configurations. Core sign-on members come from
        /// ISignOnConfigCore.
        /// </summary>
        bool CreateUnknownOperator { get; }

        /// <summary>
        /// Base AccountMicroservice endpoint Url, no controller or action
        /// </summary>
        string AccountUri { get; }

        /// <summary>
        /// Base MSL Synchronization for AccountMicroservice endpoint Url, no controller or action
        /// </summary>
        string AccountSyncUri { get; }

        /// <summary>
        /// Username for access AccountSync endpoint
        /// </summary>
        string AccountSyncUser { get; }

        /// <summary>
        /// Password for access AccountSync endpoint
        /// </summary>
        string AccountSyncPassword { get; }


        /// <summary>
        /// PartnerCode for access MSL AccountSync endpoint
        /// </summary>
        string AccountSyncPartnerCode { get; }
    }
}
