using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A kind of document attached to objects: a file uploaded, a Microsoft licensing
    /// statement, the location of a file, or a URL.
    /// </summary>
    public class DocumentType : DatabaseObject
    {
        /// <summary>
        /// The type of an uploaded file, whose contents the document holds.
        /// </summary>
        public const int File = (int)DocumentTypes.FileAttachmentDoc;

        /// <summary>
        /// The type of a Microsoft licensing statement that an import attached to its purchase order.
        /// </summary>
        public const int DocumentMicrosoftLicensingStatement = 2;

        public enum DocumentTypes
        {
            FileAttachmentDoc = 1,
            FileLocationDoc = 3,
            UrlDoc = 4
        }

        [Key]
        public int DocumentTypeID { get; set; }

        public string DefaultValue { get; set; }
    }
}
