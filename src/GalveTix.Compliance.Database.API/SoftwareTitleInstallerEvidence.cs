using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The link of an application to an installer evidence by which it is recognised.
    /// </summary>
    public class SoftwareTitleInstallerEvidence : DatabaseObject
    {
        public SoftwareTitleInstallerEvidence()
        {
        }

        /// <summary>
        /// A new link made by the operator.
        /// </summary>
        public SoftwareTitleInstallerEvidence(int softwareTitleID, int installerEvidenceID)
        {
            SoftwareTitleID = softwareTitleID;
            InstallerEvidenceID = installerEvidenceID;
        }

        [Key(true)]
        public int SoftwareTitleInstallerEvidenceID { get; set; }

        public int SoftwareTitleID { get; set; }

        public int InstallerEvidenceID { get; set; }

        /// <summary>
        /// Whether the link comes from the application library rather than from the operator.
        /// </summary>
        public bool UpdatedByARL { get; set; }
    }
}
