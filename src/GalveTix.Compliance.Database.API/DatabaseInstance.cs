using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A database instance (such as an Oracle instance) that inventory reports, on the computer that hosts it.
    /// </summary>
    public class DatabaseInstance : DatabaseObject
    {
        [Key(true)]
        public int DatabaseInstanceID { get; set; }

        public string InstanceName { get; set; }

        public int? ComplianceComputerID { get; set; }
    }
}
