using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The link of an application to a file evidence by which it is recognised, with the rule for the file's existence.
    /// </summary>
    public class SoftwareTitleFileEvidence : DatabaseObject
    {
        public SoftwareTitleFileEvidence()
        {
        }

        /// <summary>
        /// A link with the rule for the file's existence; <paramref name="isLocal"/> where the operator makes it rather
        /// than the application library, <paramref name="isOperatorManaged"/> where the operator manages it.
        /// </summary>
        public SoftwareTitleFileEvidence(int softwareTitleID, int fileEvidenceID, int evidenceExistenceRuleID, bool isLocal, bool isOperatorManaged)
        {
            SoftwareTitleID = softwareTitleID;
            FileEvidenceID = fileEvidenceID;
            EvidenceExistenceRuleID = evidenceExistenceRuleID;
            UpdatedByARL = !isLocal;
            OperatorManaged = isOperatorManaged;
        }

        [Key(true)]
        public int SoftwareTitleFileEvidenceID { get; set; }

        public int SoftwareTitleID { get; set; }

        public int FileEvidenceID { get; set; }

        public int EvidenceExistenceRuleID { get; set; }

        /// <summary>
        /// Whether the link comes from the application library rather than from the operator.
        /// </summary>
        public bool UpdatedByARL { get; set; }

        /// <summary>
        /// Whether the operator manages the link.
        /// </summary>
        public bool OperatorManaged { get; set; }
    }
}
