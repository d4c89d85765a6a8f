using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A installer evidence that inventory found on a computer.
    /// </summary>
    public class InstalledInstallerEvidence : DatabaseObject
    {
        [Key(true)]
        public int InstalledInstallerEvidenceID { get; set; }

        public int ComplianceComputerID { get; set; }

        public int InstallerEvidenceID { get; set; }
    }
}
