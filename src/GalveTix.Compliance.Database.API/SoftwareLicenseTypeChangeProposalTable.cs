/*
 * Lists the proposed type changes of one licence, filtering on the licence ID through the session
 * given to the base table and collecting every match, whatever its proposal status.
 */
using System.Linq;
using GalveTix.Database.Xpo;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// Proposed changes to the types of licences.
    /// </summary>
    public class SoftwareLicenseTypeChangeProposalTable : TableBase<SoftwareLicenseTypeChangeProposal, SoftwareLicenseTypeChangeProposalCollection>
    {
        public SoftwareLicenseTypeChangeProposalTable(XpoSession session)
            : base(session)
        {
        }

        public SoftwareLicenseTypeChangeProposalCollection GetAllBySoftwareLicenseID(int softwareLicenseID)
        {
            return Collect(Session.Query<SoftwareLicenseTypeChangeProposal>().Where(r => r.SoftwareLicenseID == softwareLicenseID));
        }
    }
}
