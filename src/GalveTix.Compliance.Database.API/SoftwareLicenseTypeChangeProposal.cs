using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A proposed change to the type of a licence.
    /// </summary>
    public class SoftwareLicenseTypeChangeProposal : DatabaseObject
    {
        [Key(true)]
        public int SoftwareLicenseTypeChangeProposalID { get; set; }

        public int SoftwareLicenseID { get; set; }

        public int SoftwareLicenseProposalStatusID { get; set; }

        public int ProposedSoftwareLicenseTypeID { get; set; }
    }
}
