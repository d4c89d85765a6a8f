using System.Linq;
using GalveTix.Database.Xpo;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The documents attached to objects.
    /// </summary>
    public class DocumentTable : TableBase<Document, DocumentCollection>
    {
        public DocumentTable(XpoSession session)
            : base(session)
        {
        }

        public Document GetByID(int id)
        {
            return Session.GetObjectByKey<Document>(id);
        }

        /// <summary>
        /// Saves the document; answers its key.
        /// </summary>
        public new int Save(Document document)
        {
            base.Save(document);
            return document.DocumentID;
        }

        public void RemoveByID(int id)
        {
            Remove(Session.Query<Document>().Where(r => r.DocumentID == id));
        }
    }
}
