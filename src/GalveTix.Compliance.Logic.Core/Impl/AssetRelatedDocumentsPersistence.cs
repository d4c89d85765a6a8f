using GalveTix.Compliance.Database.API;
using GalveTix.Compliance.Logic.Core.API;

namespace GalveTix.Compliance.Logic.Core.Impl
{
    /// <summary>
    /// Loads and saves the documents attached to assets.
    /// </summary>
    public class AssetRelatedDocumentsPersistence : RelatedDocumentsPersistence
    {
        public AssetRelatedDocumentsPersistence(IComplianceDatabaseLayer databaseLayer)
            : base(databaseLayer, "Asset", "AssetID")
        {
        }

        /// <summary>
        /// The documents attached to the assets.
        /// </summary>
        public AssetRelatedDocumentsPropertyAdapter GetRelatedDocuments(int[] assetIDs)
        {
            var adapter = new AssetRelatedDocumentsPropertyAdapter(assetIDs);
            LoadDocuments(adapter.RelatedDocuments, assetIDs);
            return adapter;
        }

        /// <summary>
        /// Attaches the new documents (those without a stored ID) to the asset and deletes those marked deleted.
        /// </summary>
        public void SaveRelatedDocuments(AssetRelatedDocumentsPropertyAdapter adapter, int assetID)
        {
            SaveDocuments(adapter.RelatedDocuments, assetID);
        }
    }
}
