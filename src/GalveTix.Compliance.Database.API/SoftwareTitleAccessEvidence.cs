using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The link of an application to an access evidence by which it is recognised.
    /// </summary>
    public class SoftwareTitleAccessEvidence : DatabaseObject
    {
        [Key(true)]
        public int SoftwareTitleAccessEvidenceID { get; set; }

        public int SoftwareTitleID { get; set; }

        public int AccessEvidenceID { get; set; }
    }
}
