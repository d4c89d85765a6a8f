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
    }
}
