using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A file evidence that inventory found on a computer.
    /// </summary>
    public class InstalledFileEvidence : DatabaseObject
    {
        [Key(true)]
        public int InstalledFileEvidenceID { get; set; }

        public int ComplianceComputerID { get; set; }

        public int FileEvidenceID { get; set; }
    }
}
