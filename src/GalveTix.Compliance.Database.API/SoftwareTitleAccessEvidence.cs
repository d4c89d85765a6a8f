using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The link of an application to an access evidence by which it is recognised.
    /// </summary>
    public class SoftwareTitleAccessEvidence : DatabaseObject
    {
        public SoftwareTitleAccessEvidence()
        {
        }

        /// <summary>
        /// A new link made by the operator.
        /// </summary>
        public SoftwareTitleAccessEvidence(int softwareTitleID, int accessEvidenceID)
        {
            SoftwareTitleID = softwareTitleID;
            AccessEvidenceID = accessEvidenceID;
        }

        [Key(true)]
        public int SoftwareTitleAccessEvidenceID { get; set; }

        public int SoftwareTitleID { get; set; }

        public int AccessEvidenceID { get; set; }

        /// <summary>
        /// Whether the link comes from the application library rather than from the operator.
        /// </summary>
        public bool UpdatedByARL { get; set; }
    }
}
