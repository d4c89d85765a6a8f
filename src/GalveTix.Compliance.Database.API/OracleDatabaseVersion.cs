using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A version of the Oracle database (dbo.OracleDBVersion).
    /// </summary>
    public class OracleDatabaseVersion : DatabaseObject
    {
        [Key]
        public int VersionID { get; set; }

        public string VersionName { get; set; }
    }
}
