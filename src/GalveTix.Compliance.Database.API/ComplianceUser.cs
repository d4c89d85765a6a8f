using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A user known to the compliance database.
    /// </summary>
    public class ComplianceUser : DatabaseObject
    {
        [Key(true)]
        public int ComplianceUserID { get; set; }

        public string Domain { get; set; }

        public string UserName { get; set; }

        public string EmployeeNumber { get; set; }

        public string Email { get; set; }

        /// <summary>
        /// The user's location group (GroupID), where it is assigned one.
        /// </summary>
        public int? LocationID { get; set; }

        public int? CostCenterID { get; set; }

        /// <summary>
        /// The user's corporate unit group (GroupID), where it is assigned one.
        /// </summary>
        public int? BusinessUnitID { get; set; }
    }
}
