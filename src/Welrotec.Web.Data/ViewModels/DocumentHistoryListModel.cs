namespace Welrotec.Web.Data.ViewModels
{
    public class DocumentHistoryListModel
    {
        public int DocumentHistoryID { get; set; }

        public int DocumentID { get; set; }
    }
}
