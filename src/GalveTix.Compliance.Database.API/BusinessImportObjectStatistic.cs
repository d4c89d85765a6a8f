using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// How many records of one kind of object an execution of a business import processed.
    /// </summary>
    public class BusinessImportObjectStatistic : DatabaseObject
    {
        [Key(true)]
        public int BusinessImportObjectStatisticID { get; set; }

        public int TaskExecutionStatusID { get; set; }

        public string ObjectName { get; set; }

        public int ProcessedCount { get; set; }
    }
}
