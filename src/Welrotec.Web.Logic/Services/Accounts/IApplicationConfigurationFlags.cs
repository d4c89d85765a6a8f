namespace Welrotec.Web.Logic.Services.Accounts
{
    /// <summary>
    /// Get-only flag container. Callers read the value and never set it.
    /// </summary>
    public interface IApplicationConfigurationFlags
    {
        /// <summary>
        /// Many integrations only send SAML NameID format = 'Unspecified'.
        /// However, in the past MSL only supports NameID format = 'Email Address'.
        /// Enabling this flag allow MSL to support SAML NameID format = 'Unspecified'.
        /// </summary>
        bool RequireEmailIdForSAMLAccountId { get; }
    }
}
