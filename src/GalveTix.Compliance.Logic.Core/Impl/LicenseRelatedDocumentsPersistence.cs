using System.Linq;
using GalveTix.Compliance.Database.API;
using GalveTix.Compliance.Logic.Core.API;
using GalveTix.Database.Xpo;

namespace GalveTix.Compliance.Logic.Core.Impl
{
    /// <summary>
    /// Loads and saves the documents attached to licences.
    /// </summary>
    public class LicenseRelatedDocumentsPersistence
    {
        private readonly XpoSession m_Session;
        private readonly ComplianceHistoryWriter m_History;

        public LicenseRelatedDocumentsPersistence(IComplianceDatabaseLayer databaseLayer)
        {
            m_Session = databaseLayer.GetXpoSession();
            m_History = new ComplianceHistoryWriter(m_Session, "SoftwareLicense");
        }

        /// <summary>
        /// The documents attached to the licences.
        /// </summary>
        public LicenseRelatedDocumentsPropertyAdapter GetRelatedDocuments(int[] licenseIDs)
        {
            var adapter = new LicenseRelatedDocumentsPropertyAdapter(licenseIDs);
            foreach (Document document in m_Session.Query<Document>().Where(d => licenseIDs.Contains(d.SoftwareLicenseID)).OrderBy(d => d.DocumentID))
            {
                adapter.RelatedDocuments.Add(new DocumentInfo
                {
                    DocumentID = document.DocumentID,
                    SoftwareLicenseID = document.SoftwareLicenseID,
                    DocumentTypeID = document.DocumentTypeID,
                    DocumentName = document.DocumentName,
                    DocumentDescription = document.DocumentDescription,
                    UserName = document.UserName
                });
            }
            return adapter;
        }

        /// <summary>
        /// Attaches the new documents (those without a stored ID) to the licence and deletes those marked deleted.
        /// </summary>
        public void SaveRelatedDocuments(LicenseRelatedDocumentsPropertyAdapter adapter, int licenseID)
        {
            foreach (DocumentInfo info in adapter.RelatedDocuments)
            {
                Document stored = info.DocumentID > 0 ? m_Session.GetObjectByKey<Document>(info.DocumentID) : null;
                if (LicenseAdapterPersistence.IsDeleted(info))
                {
                    if (stored != null && stored.SoftwareLicenseID == licenseID)
                    {
                        m_Session.Delete(stored);
                        m_History.Write(licenseID, "Updated", "Document", stored.DocumentName, null);
                    }
                    continue;
                }
                if (stored != null)
                {
                    continue;
                }
                var document = new Document
                {
                    SoftwareLicenseID = licenseID,
                    DocumentTypeID = info.DocumentTypeID,
                    DocumentName = info.DocumentName,
                    DocumentDescription = info.DocumentDescription,
                    UserName = info.UserName ?? ComplianceHistoryWriter.OperatorLogin
                };
                m_Session.Save(document);
                info.DocumentID = document.DocumentID;
                m_History.Write(licenseID, "Updated", "Document", null, document.DocumentName);
            }
        }
    }
}
