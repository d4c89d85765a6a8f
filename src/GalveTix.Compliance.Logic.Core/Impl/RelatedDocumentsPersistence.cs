using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using GalveTix.Compliance.Database.API;
using GalveTix.Database.API;
using GalveTix.Database.Xpo;

namespace GalveTix.Compliance.Logic.Core.Impl
{
    /// <summary>
    /// Loads and saves the documents attached to objects of one kind: those whose owner column (such as
    /// SoftwareLicenseID) holds the object's ID.
    /// </summary>
    public abstract class RelatedDocumentsPersistence
    {
        private readonly XpoSession m_Session;
        private readonly ComplianceHistoryWriter m_History;
        private readonly PropertyInfo m_DocumentOwner;
        private readonly PropertyInfo m_InfoOwner;

        /// <param name="objectType">The kind of object, as its history names it.</param>
        /// <param name="ownerColumn">The column of a document (and of its info) that holds the object's ID.</param>
        protected RelatedDocumentsPersistence(IComplianceDatabaseLayer databaseLayer, string objectType, string ownerColumn)
        {
            m_Session = databaseLayer.GetXpoSession();
            m_History = new ComplianceHistoryWriter(m_Session, objectType);
            m_DocumentOwner = typeof(Document).GetProperty(ownerColumn);
            m_InfoOwner = typeof(DocumentInfo).GetProperty(ownerColumn);
        }

        /// <summary>
        /// Adds the documents attached to the objects to the list.
        /// </summary>
        protected void LoadDocuments(DocumentInfoCollection documents, IEnumerable<int> ownerIDs)
        {
            var owners = new HashSet<int>(ownerIDs);
            foreach (Document document in m_Session.Query<Document>().ToList().Where(d => owners.Contains(OwnerOf(d))).OrderBy(d => d.DocumentID))
            {
                var info = new DocumentInfo
                {
                    DocumentID = document.DocumentID,
                    DocumentTypeID = document.DocumentTypeID,
                    DocumentName = document.DocumentName,
                    DocumentDescription = document.DocumentDescription,
                    UserName = document.UserName
                };
                m_InfoOwner.SetValue(info, OwnerOf(document));
                documents.Add(info);
            }
        }

        /// <summary>
        /// Attaches the new documents (those without a stored ID) to the object and deletes those marked deleted.
        /// </summary>
        protected void SaveDocuments(DocumentInfoCollection documents, int ownerID)
        {
            foreach (DocumentInfo info in documents)
            {
                Document stored = info.DocumentID > 0 ? m_Session.GetObjectByKey<Document>(info.DocumentID) : null;
                if (info.ModifyState == DatabaseObject.ModifyStates.Deleted)
                {
                    if (stored != null && OwnerOf(stored) == ownerID)
                    {
                        m_Session.Delete(stored);
                        m_History.Write(ownerID, "Updated", "Document", stored.DocumentName, null);
                    }
                    continue;
                }
                if (stored != null)
                {
                    continue;
                }
                var document = new Document
                {
                    DocumentTypeID = info.DocumentTypeID,
                    DocumentName = info.DocumentName,
                    DocumentDescription = info.DocumentDescription,
                    UserName = info.UserName ?? ComplianceHistoryWriter.OperatorLogin
                };
                m_DocumentOwner.SetValue(document, ownerID);
                m_Session.Save(document);
                info.DocumentID = document.DocumentID;
                m_History.Write(ownerID, "Updated", "Document", null, document.DocumentName);
            }
        }

        private int OwnerOf(Document document)
        {
            return (int)m_DocumentOwner.GetValue(document);
        }
    }
}
