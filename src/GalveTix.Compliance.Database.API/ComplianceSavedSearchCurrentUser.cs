using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A saved search as the signed-in operator sees it (view ComplianceSavedSearchCurrentUser).
    /// </summary>
    public class ComplianceSavedSearchCurrentUser : DatabaseObject
    {
        [Key]
        public int ComplianceSavedSearchID { get; set; }

        public int? ComplianceSavedSearchSystemIDNullable { get; set; }

        /// <summary>
        /// The ID of the built-in report that the row is, or 0 for a report that an operator built.
        /// </summary>
        [NonPersistent]
        public int ComplianceSavedSearchSystemID
        {
            get { return ComplianceSavedSearchSystemIDNullable ?? 0; }
        }

        public string Description { get; set; }

        public string SavedSearchFilter { get; set; }

        public string SavedSearchLink { get; set; }

        public string SearchName { get; set; }

        public string SearchXML { get; set; }

        public int ComplianceSearchFolderID { get; set; }

        public int RestrictedAccessTypeID { get; set; }

        public int CreatedByOperatorID { get; set; }
    }
}
