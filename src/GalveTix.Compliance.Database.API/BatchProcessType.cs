using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A type of batch process.
    /// </summary>
    public class BatchProcessType : DatabaseObject
    {
        [Key]
        public int BatchProcessTypeID { get; set; }

        public string TypeName { get; set; }
    }
}
