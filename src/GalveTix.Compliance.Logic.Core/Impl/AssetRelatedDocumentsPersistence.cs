using System.Linq;
using GalveTix.Compliance.Database.API;
using GalveTix.Compliance.Logic.Core.API;
using GalveTix.Database.Xpo;

namespace GalveTix.Compliance.Logic.Core.Impl
{
    /// <summary>
    /// Loads and saves the documents attached to assets.
    /// </summary>
    public class AssetRelatedDocumentsPersistence
    {
        private readonly XpoSession m_Session;
        private readonly ComplianceHistoryWriter m_History;

        public AssetRelatedDocumentsPersistence(IComplianceDatabaseLayer databaseLayer)
        {
            m_Session = databaseLayer.GetXpoSession();
            m_History = new ComplianceHistoryWriter(m_Session, "Asset");
        }

        /// <summary>
        /// The documents attached to the assets.
        /// </summary>
        public AssetRelatedDocumentsPropertyAdapter GetRelatedDocuments(int[] assetIDs)
        {
            var adapter = new AssetRelatedDocumentsPropertyAdapter(assetIDs);
            foreach (Document document in m_Session.Query<Document>().Where(d => assetIDs.Contains(d.AssetID)).OrderBy(d => d.DocumentID))
            {
                adapter.RelatedDocuments.Add(new DocumentInfo
                {
                    DocumentID = document.DocumentID,
                    AssetID = document.AssetID,
                    DocumentTypeID = document.DocumentTypeID,
                    DocumentName = document.DocumentName,
                    DocumentDescription = document.DocumentDescription,
                    UserName = document.UserName
                });
            }
            return adapter;
        }

        /// <summary>
        /// Attaches the new documents (those without a stored ID) to the asset and deletes those marked deleted.
        /// </summary>
        public void SaveRelatedDocuments(AssetRelatedDocumentsPropertyAdapter adapter, int assetID)
        {
            foreach (DocumentInfo info in adapter.RelatedDocuments)
            {
                Document stored = info.DocumentID > 0 ? m_Session.GetObjectByKey<Document>(info.DocumentID) : null;
                if (LicenseAdapterPersistence.IsDeleted(info))
                {
                    if (stored != null && stored.AssetID == assetID)
                    {
                        m_Session.Delete(stored);
                        m_History.Write(assetID, "Updated", "Document", stored.DocumentName, null);
                    }
                    continue;
                }
                if (stored != null)
                {
                    continue;
                }
                var document = new Document
                {
                    AssetID = assetID,
                    DocumentTypeID = info.DocumentTypeID,
                    DocumentName = info.DocumentName,
                    DocumentDescription = info.DocumentDescription,
                    UserName = info.UserName ?? ComplianceHistoryWriter.OperatorLogin
                };
                m_Session.Save(document);
                info.DocumentID = document.DocumentID;
                m_History.Write(assetID, "Updated", "Document", null, document.DocumentName);
            }
        }
    }
}
