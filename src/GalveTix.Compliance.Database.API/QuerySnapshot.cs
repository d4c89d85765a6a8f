using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The bookkeeping row of a query snapshot: which snapshot table holds an operator's results for a query context.
    /// </summary>
    public class QuerySnapshot : DatabaseObject
    {
        [Key(true)]
        public int QuerySnapshotID { get; set; }
    }
}
