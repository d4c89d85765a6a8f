using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A kind of document attached to objects: a file uploaded, the location of a file, or a URL.
    /// </summary>
    public class DocumentType : DatabaseObject
    {
        /// <summary>
        /// The type of an uploaded file, whose contents the document holds.
        /// </summary>
        public const int File = (int)DocumentTypes.FileAttachmentDoc;

        public enum DocumentTypes
        {
            FileAttachmentDoc = 1,
            FileLocationDoc = 2,
            UrlDoc = 3
        }

        [Key]
        public int DocumentTypeID { get; set; }

        public string DefaultValue { get; set; }
    }
}
