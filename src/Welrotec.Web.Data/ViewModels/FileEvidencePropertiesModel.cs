using System.ComponentModel.DataAnnotations;
using Welrotec.Web.Core.Models;

namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// A file evidence on its edit page, with the changes to the applications it is linked to.
    /// </summary>
    public class FileEvidencePropertiesModel : EditModelBase
    {
        public FileEvidencePropertiesModel()
        {
            Applications = new ListChanges<int, FileEvidenceApplicationChangesModel>();
        }

        [Key]
        public int FileEvidenceId { get; set; }

        public string FileName { get; set; }

        public string Version { get; set; }

        public string Company { get; set; }

        public string Description { get; set; }

        public long? Size { get; set; }

        public string ProductName { get; set; }

        public string ProductVersion { get; set; }

        /// <summary>
        /// The language code (LCID) as text; the invariant language for no specific language.
        /// </summary>
        public string Language { get; set; }

        public string FilePath { get; set; }

        /// <summary>
        /// "Yes" where inventory has found the evidence, else "No".
        /// </summary>
        public string Active { get; set; }

        /// <summary>
        /// "Yes" where the evidence is linked to an application, else "No".
        /// </summary>
        public string Assigned { get; set; }

        /// <summary>
        /// 0 where the operator has set the evidence aside, 1 where not.
        /// </summary>
        public int Ignored { get; set; }

        /// <summary>
        /// Whether the evidence was made here, so that its name may be edited.
        /// </summary>
        public bool IsLocal { get; set; }

        /// <summary>
        /// Where the evidence comes from.
        /// </summary>
        public string Source { get; set; }

        public int Matches { get; set; }

        public ListChanges<int, FileEvidenceApplicationChangesModel> Applications { get; set; }
    }
}
