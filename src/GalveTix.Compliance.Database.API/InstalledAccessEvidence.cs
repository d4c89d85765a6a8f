using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// An access evidence that inventory found accessed on a server (a computer), by a user from a device.
    /// </summary>
    public class InstalledAccessEvidence : DatabaseObject
    {
        [Key(true)]
        public int InstalledAccessEvidenceID { get; set; }

        /// <summary>
        /// The server on which the evidence was accessed.
        /// </summary>
        public int ComplianceComputerID { get; set; }

        public int AccessEvidenceID { get; set; }

        /// <summary>
        /// The user who accessed it, where inventory knows.
        /// </summary>
        public int? ComplianceUserID { get; set; }

        /// <summary>
        /// The device from which it was accessed, where inventory knows.
        /// </summary>
        public int? AccessingComplianceComputerID { get; set; }
    }
}
