/*
 * Carries the documents attached to the assets whose IDs it was built with. It has no custom
 * properties: both lookups always return null.
 */
using System.Collections.Generic;
using GalveTix.Compliance.Database.API;

namespace GalveTix.Compliance.Logic.Core.API
{
    /// <summary>
    /// The documents attached to assets, as the core logic loads and saves them.
    /// </summary>
    public class AssetRelatedDocumentsPropertyAdapter : PropertyAdapter
    {
        /// <summary>
        /// RelatedDocuments starts empty, so it is never null until a caller replaces it.
        /// </summary>
        public AssetRelatedDocumentsPropertyAdapter(int[] assetIDs)
            : base(PropertyAdapterEnum.AdapterTypes.AssetRelatedDocuments)
        {
            AssetIDs = assetIDs;
            RelatedDocuments = new DocumentInfoCollection();
        }

        public int[] AssetIDs { get; private set; }

        public DocumentInfoCollection RelatedDocuments { get; set; }

        /// <summary>
        /// Returns null rather than an empty dictionary, which is also what other adapters return
        /// when they have no custom properties.
        /// </summary>
        public override IDictionary<string, string> GetCustomProperties()
        {
            return null;
        }

        public override object GetPropertyValue(string propertyName)
        {
            return null;
        }
    }
}
