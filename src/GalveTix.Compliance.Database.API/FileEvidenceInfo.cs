using DevExpress.Xpo;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The columns of a file evidence row that say whether it may be deleted; read from the FileEvidence table.
    /// </summary>
    [Persistent("FileEvidence")]
    public class FileEvidenceInfo
    {
        [Key]
        public int FileEvidenceID { get; set; }

        public bool UpdatedByARL { get; set; }
    }
}
