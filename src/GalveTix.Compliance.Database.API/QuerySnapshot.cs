using System;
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

        public int ComplianceOperatorID { get; set; }

        public int? ComplianceSavedSearchIDNullable { get; set; }

        public string QueryContext { get; set; }

        public long SnapshotBuildTime { get; set; }

        public DateTime SnapshotDate { get; set; }

        public string SnapshotName { get; set; }

        public long SnapshotRows { get; set; }

        public string SnapshotSchema { get; set; }
    }
}
