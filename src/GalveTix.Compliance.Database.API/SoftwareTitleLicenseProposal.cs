using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A proposed change to the applications that a licence covers.
    /// </summary>
    public class SoftwareTitleLicenseProposal : DatabaseObject
    {
        [Key(true)]
        public int SoftwareTitleLicenseProposalID { get; set; }

        public int SoftwareLicenseID { get; set; }

        public int SoftwareTitleID { get; set; }

        public int SoftwareLicenseProposalStatusID { get; set; }
    }
}
