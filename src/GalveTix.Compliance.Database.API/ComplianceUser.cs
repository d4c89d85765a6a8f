using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A user known to the compliance database.
    /// </summary>
    public class ComplianceUser : DatabaseObject
    {
        [Key]
        public int ComplianceUserID { get; set; }
    }
}
