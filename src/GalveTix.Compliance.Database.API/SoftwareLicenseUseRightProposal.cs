using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A proposed change to the use rights of a licence.
    /// </summary>
    public class SoftwareLicenseUseRightProposal : DatabaseObject
    {
        [Key(true)]
        public int SoftwareLicenseUseRightProposalID { get; set; }

        public int SoftwareLicenseID { get; set; }

        public bool Conflicted { get; set; }

        public bool IsSoftwareTitleProductIDNull { get; set; }

        public int SoftwareLicenseProposalStatusID { get; set; }

        public int SoftwareLicenseUseRightNameID { get; set; }

        public int SoftwareTitleProductID { get; set; }

        /// <summary>
        /// The value that the licence template gives the use right.
        /// </summary>
        public string ProposedValue { get; set; }
    }
}
