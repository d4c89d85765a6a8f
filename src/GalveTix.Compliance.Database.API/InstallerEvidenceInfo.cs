using DevExpress.Xpo;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The columns of an installer evidence row that say whether it may be deleted; read from the InstallerEvidence table.
    /// </summary>
    [Persistent("InstallerEvidence")]
    public class InstallerEvidenceInfo
    {
        [Key]
        public int InstallerEvidenceID { get; set; }

        public bool UpdatedByARL { get; set; }
    }
}
