using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A WMI evidence that inventory found on a computer.
    /// </summary>
    public class InstalledWMIEvidence : DatabaseObject
    {
        [Key(true)]
        public int InstalledWMIEvidenceID { get; set; }

        public int ComplianceComputerID { get; set; }

        public int WMIEvidenceID { get; set; }
    }
}
