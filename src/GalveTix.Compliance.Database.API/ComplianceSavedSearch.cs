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

        public int ComplianceSavedSearchSystemID { get; set; }

        public int ComplianceSearchFolderID { get; set; }

        public int ComplianceSearchTypeID { get; set; }

        public int CreatedByOperatorID { get; set; }

        public string Description { get; set; }

        public bool IsComplianceSavedSearchSystemIDNull { get; set; }

        public bool IsSearchXMLNull { get; set; }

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
