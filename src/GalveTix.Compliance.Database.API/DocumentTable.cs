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

        public void RemoveByID(int id)
        {
            Remove(Session.Query<Document>().Where(r => r.DocumentID == id));
        }
    }
}
