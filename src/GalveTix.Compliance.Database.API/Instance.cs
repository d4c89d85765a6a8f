using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// An Oracle database instance on a computer.
    /// </summary>
    public class Instance : DatabaseObject
    {
        [Key(true)]
        public int InstanceID { get; set; }

        public int ComplianceComputerID { get; set; }

        public string InstanceName { get; set; }
    }
}
