using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A named value that a batch process execution was given, such as the file that it imports.
    /// </summary>
    public class BatchProcessExecutionData : DatabaseObject
    {
        [Key(true)]
        public int BatchProcessExecutionDataID { get; set; }

        public int BatchProcessExecutionID { get; set; }

        public int BatchProcessExecutionDataNameID { get; set; }

        public string DataValue { get; set; }
    }
}
