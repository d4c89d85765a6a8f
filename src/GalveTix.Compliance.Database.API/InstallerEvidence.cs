using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// An installer evidence: an entry of the installed-programs list that inventory reports, by which applications are recognised.
    /// </summary>
    public class InstallerEvidence : DatabaseObject
    {
        [Key(true)]
        public int InstallerEvidenceID { get; set; }

        public string DisplayName { get; set; }

        public string Version { get; set; }

        public string Publisher { get; set; }

        /// <summary>
        /// The kind of installer (dbo.InstallerEvidenceType).
        /// </summary>
        public int InstallerEvidenceTypeID { get; set; }

        /// <summary>
        /// Where the evidence comes from: made here (0), the application library (1), or the library extended here (2).
        /// </summary>
        public int CustomSourceID { get; set; }

        /// <summary>
        /// Whether the operator has set the evidence aside, so that it leaves the evidence lists.
        /// </summary>
        public bool Ignored { get; set; }

        /// <summary>
        /// Whether the application library has updated the evidence; such evidence is not deleted.
        /// </summary>
        public bool UpdatedByARL { get; set; }
    }
}
