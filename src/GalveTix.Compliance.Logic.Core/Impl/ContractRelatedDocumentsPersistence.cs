using System.Linq;
using GalveTix.Compliance.Database.API;
using GalveTix.Compliance.Logic.Core.API;
using GalveTix.Database.Xpo;

namespace GalveTix.Compliance.Logic.Core.Impl
{
    /// <summary>
    /// Loads and saves the documents attached to contracts.
    /// </summary>
    public class ContractRelatedDocumentsPersistence
    {
        private readonly XpoSession m_Session;
        private readonly ComplianceHistoryWriter m_History;

        public ContractRelatedDocumentsPersistence(IComplianceDatabaseLayer databaseLayer)
        {
            m_Session = databaseLayer.GetXpoSession();
            m_History = new ComplianceHistoryWriter(m_Session, "Contract");
        }

        /// <summary>
        /// The documents attached to the contracts.
        /// </summary>
        public ContractRelatedDocumentsPropertyAdapter GetRelatedDocuments(int[] contractIDs)
        {
            var adapter = new ContractRelatedDocumentsPropertyAdapter(contractIDs);
            foreach (Document document in m_Session.Query<Document>().Where(d => contractIDs.Contains(d.ContractID)).OrderBy(d => d.DocumentID))
            {
                adapter.RelatedDocuments.Add(new DocumentInfo
                {
                    DocumentID = document.DocumentID,
                    ContractID = document.ContractID,
                    DocumentTypeID = document.DocumentTypeID,
                    DocumentName = document.DocumentName,
                    DocumentDescription = document.DocumentDescription,
                    UserName = document.UserName
                });
            }
            return adapter;
        }

        /// <summary>
        /// Attaches the new documents (those without a stored ID) to the contract and deletes those marked deleted.
        /// </summary>
        public void SaveRelatedDocuments(ContractRelatedDocumentsPropertyAdapter adapter, int contractID)
        {
            foreach (DocumentInfo info in adapter.RelatedDocuments)
            {
                Document stored = info.DocumentID > 0 ? m_Session.GetObjectByKey<Document>(info.DocumentID) : null;
                if (LicenseAdapterPersistence.IsDeleted(info))
                {
                    if (stored != null && stored.ContractID == contractID)
                    {
                        m_Session.Delete(stored);
                        m_History.Write(contractID, "Updated", "Document", stored.DocumentName, null);
                    }
                    continue;
                }
                if (stored != null)
                {
                    continue;
                }
                var document = new Document
                {
                    ContractID = contractID,
                    DocumentTypeID = info.DocumentTypeID,
                    DocumentName = info.DocumentName,
                    DocumentDescription = info.DocumentDescription,
                    UserName = info.UserName ?? ComplianceHistoryWriter.OperatorLogin
                };
                m_Session.Save(document);
                info.DocumentID = document.DocumentID;
                m_History.Write(contractID, "Updated", "Document", null, document.DocumentName);
            }
        }
    }
}
