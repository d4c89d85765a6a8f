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
    }
}
