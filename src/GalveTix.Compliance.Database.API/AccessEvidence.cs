using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// An access evidence: a program that users reach remotely (such as a published application), by which accessed applications are recognised.
    /// </summary>
    public class AccessEvidence : DatabaseObject
    {
        [Key(true)]
        public int AccessEvidenceID { get; set; }

        public string Name { get; set; }

        public string Version { get; set; }

        public string Edition { get; set; }

        public string Publisher { get; set; }

        /// <summary>
        /// Where the evidence comes from: made here (0), the application library (1), or the library extended here (2).
        /// </summary>
        public int CustomSourceID { get; set; }

        /// <summary>
        /// Whether the operator has set the evidence aside, so that it leaves the evidence lists.
        /// </summary>
        public bool Ignored { get; set; }
    }
}
