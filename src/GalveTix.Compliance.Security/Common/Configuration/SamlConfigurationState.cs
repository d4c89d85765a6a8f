namespace GalveTix.Compliance.Security.Common.Configuration
{
    /// <summary>
    /// The state of sign-on through a SAML identity provider.
    /// </summary>
    public enum SamlConfigurationState
    {
        Disabled,

        Enabled
    }
}
