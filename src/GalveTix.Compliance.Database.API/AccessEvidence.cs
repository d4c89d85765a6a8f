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
    }
}
