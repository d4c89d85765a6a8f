using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The link of an application to a file evidence by which it is recognised, with the rule for the file's existence.
    /// </summary>
    public class SoftwareTitleFileEvidence : DatabaseObject
    {
        [Key(true)]
        public int SoftwareTitleFileEvidenceID { get; set; }

        public int SoftwareTitleID { get; set; }

        public int FileEvidenceID { get; set; }

        public int EvidenceExistenceRuleID { get; set; }
    }
}
