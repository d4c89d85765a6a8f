using System;
using System.Linq;
using GalveTix.Database.API;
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
        /// Stores the document, stamped with the time it is attached, and gives its ID; a document whose file replaces
        /// the file of a stored one keeps the stored one in its history, as the database does.
        /// </summary>
        public new int Save(Document document)
        {
            Document stored = document.DocumentID > 0 ? GetByID(document.DocumentID) : null;
            if (stored != null && document.ModifyState != DatabaseObject.ModifyStates.Deleted
                && !(stored.DocumentFile ?? new byte[0]).SequenceEqual(document.DocumentFile ?? new byte[0]))
            {
                Session.Save(new DocumentHistory
                {
                    DocumentID = stored.DocumentID,
                    DocumentName = stored.DocumentName,
                    DocumentDescription = stored.DocumentDescription,
                    DocumentTypeID = stored.DocumentTypeID,
                    DocumentSize = stored.DocumentSize,
                    FileType = stored.FileType,
                    AttachDate = stored.AttachDate,
                    DocumentFile = stored.DocumentFile,
                    UserName = stored.UserName
                });
            }
            document.AttachDate = DateTime.Now;
            base.Save(document);
            return document.DocumentID;
        }

        public void RemoveByID(int id)
        {
            Remove(Session.Query<Document>().Where(r => r.DocumentID == id));
        }
    }
}
