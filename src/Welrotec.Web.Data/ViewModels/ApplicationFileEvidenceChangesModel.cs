namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// A file evidence link of an application changed on the edit form.
    /// </summary>
    public class ApplicationFileEvidenceChangesModel
    {
        public int FileEvidenceID { get; set; }

        public int ExistenceRule { get; set; }
    }
}
