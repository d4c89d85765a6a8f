using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A role that a computer plays, such as a test or disaster-recovery server.
    /// </summary>
    public class ComplianceComputerRole : DatabaseObject
    {
        [Key]
        public int ComplianceComputerRoleID { get; set; }

        public string DefaultValue { get; set; }

        public string ManageLicenses { get; set; }
    }
}
