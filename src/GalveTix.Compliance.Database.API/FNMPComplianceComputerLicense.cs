using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A computer as the product's licence counts it: whether it is active and whether it is a server (the FNMPComplianceComputerLicense view).
    /// </summary>
    public class FNMPComplianceComputerLicense : DatabaseObject
    {
        [Key]
        public int ComplianceComputerID { get; set; }

        public bool IsActive { get; set; }

        public bool IsServer { get; set; }
    }
}
