using System.Collections.Generic;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A list of rows of EntitlementTransactionOtherCandidate.
    /// </summary>
    public class EntitlementTransactionOtherCandidateCollection : List<EntitlementTransactionOtherCandidate>
    {
    }
}
