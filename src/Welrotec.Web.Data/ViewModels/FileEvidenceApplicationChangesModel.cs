namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// An application link of a file evidence changed on its edit page.
    /// </summary>
    public class FileEvidenceApplicationChangesModel
    {
        public int SoftwareTitleID { get; set; }

        /// <summary>
        /// The rule for the file's existence (dbo.EvidenceExistenceRule).
        /// </summary>
        public int ExistenceRule { get; set; }
    }
}
