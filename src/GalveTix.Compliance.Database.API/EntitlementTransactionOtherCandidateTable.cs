using System.Collections.Generic;
using System.Linq;
using GalveTix.Database.Xpo;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The other licences that entitlement transactions could be processed into.
    /// </summary>
    public class EntitlementTransactionOtherCandidateTable : TableBase<EntitlementTransactionOtherCandidate, EntitlementTransactionOtherCandidateCollection>
    {
        public EntitlementTransactionOtherCandidateTable(XpoSession session)
            : base(session)
        {
        }

        /// <summary>
        /// The other candidates of the transaction.
        /// </summary>
        public EntitlementTransactionOtherCandidateCollection GetAllByEntitlementTransactionID(int entitlementTransactionID)
        {
            return Collect(Session.Query<EntitlementTransactionOtherCandidate>().Where(c => c.EntitlementTransactionID == entitlementTransactionID));
        }
    }
}
