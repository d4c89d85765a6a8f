using GalveTix.Database.Xpo;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The earlier versions of the documents.
    /// </summary>
    public class DocumentHistoryTable : TableBase<DocumentHistory, DocumentHistoryCollection>
    {
        public DocumentHistoryTable(XpoSession session)
            : base(session)
        {
        }

        public DocumentHistory GetByID(int id)
        {
            return Session.GetObjectByKey<DocumentHistory>(id);
        }
    }
}
