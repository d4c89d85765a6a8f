// Stand-in for the SAML identity-provider support of the product's sign-on (GalveTix.Compliance.Security.Sso):
// reads the entity ID from an identity provider's metadata file.
using System.Xml.Linq;

namespace GalveTix.Compliance.Security.Sso.Helpers
{
    /// <summary>
    /// Reads an identity provider's SAML metadata.
    /// </summary>
    public class IdPMetadataHelper
    {
        /// <summary>
        /// The entityID of the metadata's root EntityDescriptor; empty where it has none.
        /// </summary>
        public string GetIdPEntityId(string metadataLocation)
        {
            XAttribute entityID = XDocument.Load(metadataLocation).Root.Attribute("entityID");
            return entityID != null ? entityID.Value : string.Empty;
        }
    }
}
