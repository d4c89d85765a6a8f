using System.Linq;
using GalveTix.Compliance.Database.API;
using GalveTix.Compliance.Logic.Core.API;
using GalveTix.Database.Xpo;

namespace GalveTix.Compliance.Logic.Core.Impl
{
    /// <summary>
    /// Loads and saves the documents attached to users.
    /// </summary>
    public class UserRelatedDocumentsPersistence
    {
        private readonly XpoSession m_Session;
        private readonly ComplianceHistoryWriter m_History;

        public UserRelatedDocumentsPersistence(IComplianceDatabaseLayer databaseLayer)
        {
            m_Session = databaseLayer.GetXpoSession();
            m_History = new ComplianceHistoryWriter(m_Session, "ComplianceUser");
        }

        /// <summary>
        /// The documents attached to the user.
        /// </summary>
        public UserRelatedDocumentsPropertyAdapter GetRelatedDocuments(int userID)
        {
            var adapter = new UserRelatedDocumentsPropertyAdapter(userID);
            foreach (Document document in m_Session.Query<Document>().Where(d => d.ComplianceUserID == userID).OrderBy(d => d.DocumentID))
            {
                adapter.RelatedDocuments.Add(new DocumentInfo
                {
                    DocumentID = document.DocumentID,
                    ComplianceUserID = document.ComplianceUserID,
                    DocumentTypeID = document.DocumentTypeID,
                    DocumentName = document.DocumentName,
                    DocumentDescription = document.DocumentDescription,
                    UserName = document.UserName
                });
            }
            return adapter;
        }

        /// <summary>
        /// Attaches the new documents (those without a stored ID) to the user and deletes those marked deleted.
        /// </summary>
        public void SaveRelatedDocuments(UserRelatedDocumentsPropertyAdapter adapter, int userID)
        {
            foreach (DocumentInfo info in adapter.RelatedDocuments)
            {
                Document stored = info.DocumentID > 0 ? m_Session.GetObjectByKey<Document>(info.DocumentID) : null;
                if (LicenseAdapterPersistence.IsDeleted(info))
                {
                    if (stored != null && stored.ComplianceUserID == userID)
                    {
                        m_Session.Delete(stored);
                        m_History.Write(userID, "Updated", "Document", stored.DocumentName, null);
                    }
                    continue;
                }
                if (stored != null)
                {
                    continue;
                }
                var document = new Document
                {
                    ComplianceUserID = userID,
                    DocumentTypeID = info.DocumentTypeID,
                    DocumentName = info.DocumentName,
                    DocumentDescription = info.DocumentDescription,
                    UserName = info.UserName ?? ComplianceHistoryWriter.OperatorLogin
                };
                m_Session.Save(document);
                info.DocumentID = document.DocumentID;
                m_History.Write(userID, "Updated", "Document", null, document.DocumentName);
            }
        }
    }
}
