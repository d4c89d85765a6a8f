using GalveTix.Compliance.Database.API;
using GalveTix.Compliance.Logic.Core.API;

namespace GalveTix.Compliance.Logic.Core.Impl
{
    /// <summary>
    /// Loads and saves the documents attached to contracts.
    /// </summary>
    public class ContractRelatedDocumentsPersistence : RelatedDocumentsPersistence
    {
        public ContractRelatedDocumentsPersistence(IComplianceDatabaseLayer databaseLayer)
            : base(databaseLayer, "Contract", "ContractID")
        {
        }

        /// <summary>
        /// The documents attached to the contracts.
        /// </summary>
        public ContractRelatedDocumentsPropertyAdapter GetRelatedDocuments(int[] contractIDs)
        {
            var adapter = new ContractRelatedDocumentsPropertyAdapter(contractIDs);
            LoadDocuments(adapter.RelatedDocuments, contractIDs);
            return adapter;
        }

        /// <summary>
        /// Attaches the new documents (those without a stored ID) to the contract and deletes those marked deleted.
        /// </summary>
        public void SaveRelatedDocuments(ContractRelatedDocumentsPropertyAdapter adapter, int contractID)
        {
            SaveDocuments(adapter.RelatedDocuments, contractID);
        }
    }
}
