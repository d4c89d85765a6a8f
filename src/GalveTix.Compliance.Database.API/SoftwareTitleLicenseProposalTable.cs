/*
 * Reads the proposed changes to the applications that a licence covers, selected by licence.
 */
using System.Linq;
using GalveTix.Database.Xpo;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// Proposed changes to the applications that licences cover.
    /// </summary>
    public class SoftwareTitleLicenseProposalTable : TableBase<SoftwareTitleLicenseProposal, SoftwareTitleLicenseProposalCollection>
    {
        public SoftwareTitleLicenseProposalTable(XpoSession session)
            : base(session)
        {
        }

        public SoftwareTitleLicenseProposalCollection GetAllBySoftwareLicenseID(int softwareLicenseID)
        {
            // The licence filter is part of the query, and the query goes to the base's Collect,
            // which builds the collection this method returns.
            return Collect(Session.Query<SoftwareTitleLicenseProposal>().Where(r => r.SoftwareLicenseID == softwareLicenseID));
        }
    }
}
