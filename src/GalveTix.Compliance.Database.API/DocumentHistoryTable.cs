/*
 * Reads former document versions through the session handed to the base table.
 */
using System.Linq;
using GalveTix.Database.Xpo;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The former versions of the documents.
    /// </summary>
    public class DocumentHistoryTable : TableBase<DocumentHistory>
    {
        public DocumentHistoryTable(XpoSession session)
            : base(session)
        {
        }

        /// <summary>
        /// Finds the version by its own key, not by DocumentID; gives null when the key is absent.
        /// </summary>
        public DocumentHistory GetByID(int id)
        {
            return Session.GetObjectByKey<DocumentHistory>(id);
        }
    }
}
