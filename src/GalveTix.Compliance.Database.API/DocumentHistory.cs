using System;
using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A former version of a document: the document as it stood before another replaced it.
    /// </summary>
    public class DocumentHistory : DatabaseObject
    {
        [Key(true)]
        public int DocumentHistoryID { get; set; }

        public int DocumentID { get; set; }

        public string DocumentName { get; set; }

        public string DocumentDescription { get; set; }

        public int DocumentTypeID { get; set; }

        public int DocumentSize { get; set; }

        public string FileType { get; set; }

        public DateTime AttachDate { get; set; }

        public byte[] DocumentFile { get; set; }

        public string UserName { get; set; }
    }
}
