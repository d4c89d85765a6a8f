using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A file evidence: an executable file that inventory finds, by which applications are recognised.
    /// </summary>
    public class FileEvidence : DatabaseObject
    {
        [Key(true)]
        public int FileEvidenceID { get; set; }

        public string FileName { get; set; }

        public string FileVersion { get; set; }

        public string Company { get; set; }

        public string Description { get; set; }

        public long? FileSize { get; set; }

        public string ProductName { get; set; }

        public string ProductVersion { get; set; }

        /// <summary>
        /// The file's language as its LCID; null for no specific language.
        /// </summary>
        public string Language { get; set; }

        public string FilePath { get; set; }

        /// <summary>
        /// Where the evidence comes from: made here (0), the application library (1), or the library extended here (2).
        /// </summary>
        public int CustomSourceID { get; set; }

        /// <summary>
        /// Whether the operator has set the evidence aside, so that it leaves the evidence lists.
        /// </summary>
        public bool Ignored { get; set; }

        /// <summary>
        /// Whether the application library has updated the evidence; such evidence is not deleted.
        /// </summary>
        public bool UpdatedByARL { get; set; }
    }
}
