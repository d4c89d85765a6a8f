using GalveTix.Compliance.Database.API;
using GalveTix.Compliance.Logic.Core.API;

namespace GalveTix.Compliance.Logic.Core.Impl
{
    /// <summary>
    /// Loads and saves the documents attached to users.
    /// </summary>
    public class UserRelatedDocumentsPersistence : RelatedDocumentsPersistence
    {
        public UserRelatedDocumentsPersistence(IComplianceDatabaseLayer databaseLayer)
            : base(databaseLayer, "ComplianceUser", "ComplianceUserID")
        {
        }

        /// <summary>
        /// The documents attached to the user.
        /// </summary>
        public UserRelatedDocumentsPropertyAdapter GetRelatedDocuments(int userID)
        {
            var adapter = new UserRelatedDocumentsPropertyAdapter(userID);
            LoadDocuments(adapter.RelatedDocuments, new[] { userID });
            return adapter;
        }

        /// <summary>
        /// Attaches the new documents (those without a stored ID) to the user and deletes those marked deleted.
        /// </summary>
        public void SaveRelatedDocuments(UserRelatedDocumentsPropertyAdapter adapter, int userID)
        {
            SaveDocuments(adapter.RelatedDocuments, userID);
        }
    }
}
