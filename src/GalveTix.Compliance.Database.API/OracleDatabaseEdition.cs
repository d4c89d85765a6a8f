using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// An edition of the Oracle database (dbo.OracleDBEdition).
    /// </summary>
    public class OracleDatabaseEdition : DatabaseObject
    {
        [Key]
        public int EditionID { get; set; }

        public string EditionName { get; set; }
    }
}
