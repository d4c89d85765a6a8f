namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// A file evidence by which an application is recognised, with the rule for its existence, as the application's file evidence list shows it.
    /// </summary>
    public class ApplicationEvidenceFileListModel
    {
        public int FileEvidenceID { get; set; }

        public string FileName { get; set; }

        public string FileVersion { get; set; }

        public int ExistenceRule { get; set; }
    }
}
