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
    }
}
