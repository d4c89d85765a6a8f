/*
 * Holds the identity provider's metadata, given by URL or as a file name with its content, along
 * with the signature and digest algorithms, the entity ID and a SamlConfigurationState.
 */
using GalveTix.Compliance.Security.Common.Configuration;

namespace Welrotec.Web.Data.ViewModels.SystemOptions
{
    /// <summary>
    /// The options of sign-on through a SAML identity provider.
    /// </summary>
    public class AuthenticationOptionsModel
    {
        public string SignatureAlgorithm { get; set; }

        public string DigestAlgorithm { get; set; }

        public string MetadataURL { get; set; }

        public string MetadataFileName { get; set; }

        public string MetadataContent { get; set; }

        public string EntityID { get; set; }

        public SamlConfigurationState State { get; set; }
    }
}
