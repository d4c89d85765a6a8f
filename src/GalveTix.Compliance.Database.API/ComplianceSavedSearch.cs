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
    }
}
