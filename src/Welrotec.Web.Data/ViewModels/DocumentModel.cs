using System;

namespace Welrotec.Web.Data.ViewModels
{
    public class DocumentModel
    {
        public string DocumentDescription { get; set; }

        public int DocumentID { get; set; }

        public int DocumentTypeID { get; set; }

        public string FileType { get; set; }

        public string Name { get; set; }

        public int OldDocumentId { get; set; }

        public int? DocumentSize { get; set; }

        public DateTime? DocumentDate { get; set; }

        public byte[] DocumentFile { get; set; }

        /// <summary>
        /// The operator who attached the document.
        /// </summary>
        public string User { get; set; }
    }
}
