using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// An object that reports are built on (a search type), with its SQL source.
    /// </summary>
    public class ComplianceSearchType : DatabaseObject
    {
        [Key(true)]
        public int ComplianceSearchTypeID { get; set; }

        public string TypeName { get; set; }

        [NonPersistent]
        public bool IsTypeNameResourceNameNull
        {
            get { return TypeNameResourceName == null; }
        }

        public string TypeNameResourceName { get; set; }

        /// <summary>
        /// The table or view that the object's rows come from, such as "dbo.Vendor".
        /// </summary>
        public string SourceSQL { get; set; }
    }
}
