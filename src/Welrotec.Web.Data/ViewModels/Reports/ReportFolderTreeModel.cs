namespace Welrotec.Web.Data.ViewModels.Reports
{
    public class ReportFolderTreeModel
    {
        public int ParentId { get; set; }

        public string TreeName { get; set; }
    }
}
