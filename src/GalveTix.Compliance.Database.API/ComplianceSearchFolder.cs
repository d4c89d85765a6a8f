using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A folder of saved searches (reports).
    /// </summary>
    public class ComplianceSearchFolder : DatabaseObject
    {
        [Key(true)]
        public int ComplianceSearchFolderID { get; set; }

        public int ComplianceSearchFolderSystemID { get; set; }

        public int ParentFolderID { get; set; }
    }
}
