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

        public bool IsTypeNameResourceNameNull { get; set; }

        public string TypeNameResourceName { get; set; }
    }
}
