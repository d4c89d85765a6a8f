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

        /// <summary>
        /// The ID of the built-in folder that the row is (such as the root of the reports), or null for a folder that an operator made.
        /// </summary>
        public int? ComplianceSearchFolderSystemID { get; set; }

        [NonPersistent]
        public int ParentFolderID
        {
            get { return ParentFolderIDNullable ?? 0; }
            set { ParentFolderIDNullable = value == 0 ? (int?)null : value; }
        }

        public bool CanDelete { get; set; }

        public int ComplianceSearchTypeID { get; set; }

        public int CreatedByOperatorID { get; set; }

        public string Name { get; set; }

        public int? ParentFolderIDNullable { get; set; }

        public string Path { get; set; }

        public bool PredefinedSearchesCreated { get; set; }

        public int RestrictedAccessTypeID { get; set; }
    }
}
