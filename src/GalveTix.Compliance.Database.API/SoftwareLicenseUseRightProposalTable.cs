/*
 * Lists the proposed use right changes of one licence, filtering on the licence ID through the
 * session given to the base table, with every status and product included.
 */
using System.Linq;
using GalveTix.Database.Xpo;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// Proposed changes to the use rights of licences.
    /// </summary>
    public class SoftwareLicenseUseRightProposalTable : TableBase<SoftwareLicenseUseRightProposal, SoftwareLicenseUseRightProposalCollection>
    {
        public SoftwareLicenseUseRightProposalTable(XpoSession session)
            : base(session)
        {
        }

        public SoftwareLicenseUseRightProposalCollection GetAllBySoftwareLicenseID(int softwareLicenseID)
        {
            return Collect(Session.Query<SoftwareLicenseUseRightProposal>().Where(r => r.SoftwareLicenseID == softwareLicenseID));
        }
    }
}
