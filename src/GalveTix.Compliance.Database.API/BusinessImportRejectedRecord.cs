using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A record that an execution of a business import rejected, and why.
    /// </summary>
    public class BusinessImportRejectedRecord : DatabaseObject
    {
        [Key(true)]
        public int BusinessImportRejectedRecordID { get; set; }

        public int TaskExecutionStatusID { get; set; }

        public string ObjectName { get; set; }

        public string RecordDescription { get; set; }

        public string Reason { get; set; }
    }
}
