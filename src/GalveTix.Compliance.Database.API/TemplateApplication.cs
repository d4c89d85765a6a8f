using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// An application whose use rights a new licence takes as its template.
    /// </summary>
    public class TemplateApplication : DatabaseObject
    {
        [Key]
        public int TemplateApplicationID { get; set; }

        public string Publisher { get; set; }

        /// <summary>
        /// The application that the template is for.
        /// </summary>
        public int SoftwareTitleID { get; set; }

        public string Product { get; set; }

        public string Version { get; set; }

        public string Edition { get; set; }

        public string FullName { get; set; }

        public bool? IsLicensedNullable { get; set; }

        public bool? HasInstallsNullable { get; set; }

        public string ClassificationDefaultValue { get; set; }

        public string Category { get; set; }

        public string WelrotecID { get; set; }

        public bool IsLocked { get; set; }

        public bool IsSoftwareSuite { get; set; }

        public int UsedCount { get; set; }

        public string Status { get; set; }

        /// <summary>
        /// Where the template comes from (see CustomSource): 0 local, 1 the application library, 2 extended.
        /// </summary>
        public int UpdatedByARL { get; set; }

        public bool HasAccessEvidence { get; set; }

        public bool HasInstallEvidence { get; set; }
    }
}
