using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A saved search: a report built in the report builder.
    /// </summary>
    public class ComplianceSavedSearch : DatabaseObject
    {
        [Key(true)]
        public int ComplianceSavedSearchID { get; set; }

        /// <summary>
        /// The ID of the built-in report that the row is, or null for a report that an operator built.
        /// </summary>
        public int? ComplianceSavedSearchSystemIDNullable { get; set; }

        [NonPersistent]
        public int ComplianceSavedSearchSystemID
        {
            get { return ComplianceSavedSearchSystemIDNullable ?? 0; }
            set { ComplianceSavedSearchSystemIDNullable = value; }
        }

        public int ComplianceSearchFolderID { get; set; }

        public int ComplianceSearchTypeID { get; set; }

        public int CreatedByOperatorID { get; set; }

        public string Description { get; set; }

        [NonPersistent]
        public bool IsComplianceSavedSearchSystemIDNull
        {
            get { return !ComplianceSavedSearchSystemIDNullable.HasValue; }
        }

        [NonPersistent]
        public bool IsSearchXMLNull
        {
            get { return SearchXML == null; }
        }

        public int RestrictedAccessTypeID { get; set; }

        public string SavedSearchFilter { get; set; }

        public string SavedSearchLink { get; set; }

        public string SearchMapping { get; set; }

        public string SearchName { get; set; }

        public string SearchSQL { get; set; }

        public string SearchSQLConnection { get; set; }

        public string SearchXML { get; set; }
    }
}
