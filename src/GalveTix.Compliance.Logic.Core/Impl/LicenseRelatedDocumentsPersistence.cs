using GalveTix.Compliance.Database.API;
using GalveTix.Compliance.Logic.Core.API;

namespace GalveTix.Compliance.Logic.Core.Impl
{
    /// <summary>
    /// Loads and saves the documents attached to licences.
    /// </summary>
    public class LicenseRelatedDocumentsPersistence : RelatedDocumentsPersistence
    {
        public LicenseRelatedDocumentsPersistence(IComplianceDatabaseLayer databaseLayer)
            : base(databaseLayer, "SoftwareLicense", "SoftwareLicenseID")
        {
        }

        /// <summary>
        /// The documents attached to the licences.
        /// </summary>
        public LicenseRelatedDocumentsPropertyAdapter GetRelatedDocuments(int[] licenseIDs)
        {
            var adapter = new LicenseRelatedDocumentsPropertyAdapter(licenseIDs);
            LoadDocuments(adapter.RelatedDocuments, licenseIDs);
            return adapter;
        }

        /// <summary>
        /// Attaches the new documents (those without a stored ID) to the licence and deletes those marked deleted.
        /// </summary>
        public void SaveRelatedDocuments(LicenseRelatedDocumentsPropertyAdapter adapter, int licenseID)
        {
            SaveDocuments(adapter.RelatedDocuments, licenseID);
        }
    }
}
