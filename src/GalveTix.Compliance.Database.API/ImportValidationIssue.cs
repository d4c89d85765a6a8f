using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A validation issue found in the inventory that a compliance connection imported.
    /// </summary>
    public class ImportValidationIssue : DatabaseObject
    {
        [Key(true)]
        public int ImportValidationIssueID { get; set; }

        public int ComplianceConnectionID { get; set; }

        public string Issue { get; set; }
    }
}
