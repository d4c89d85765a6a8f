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

        public byte[] DocumentFile { get; set; }

        public int? DocumentSize { get; set; }

        public int OwnerObjectId { get; set; }

        public System.DateTime? DocumentDate { get; set; }

        public string User { get; set; }
    }
}
