/*
 * Holds the tenant's SAML sign-on settings as one persistent row: its state, the identity
 * provider's metadata by URL, file name or content, the entity ID and the update time.
 */
using System;
using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The tenant's configuration of sign-on through a SAML identity provider.
    /// </summary>
    public class SAMLConfiguration : DatabaseObject
    {
        /// <summary>
        /// Key(true) has the store generate the ID on insert.
        /// </summary>
        [Key(true)]
        public int SAMLConfigurationID { get; set; }

        public string State { get; set; }

        public string MetadataURL { get; set; }

        public string MetadataFileName { get; set; }

        public string MetadataContent { get; set; }

        public string EntityID { get; set; }

        public DateTime? UpdatedNullable { get; set; }
    }
}
