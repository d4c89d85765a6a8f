using System.Collections.Generic;
using System.Linq;
using GalveTix.Database.Xpo;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The entitlement recommendations that purchases are processed into.
    /// </summary>
    public class EntitlementRecommendationTable : TableBase<EntitlementRecommendation, EntitlementRecommendationCollection>
    {
        public EntitlementRecommendationTable(XpoSession session)
            : base(session)
        {
        }

        /// <summary>
        /// Stores the recommendation.
        /// </summary>
        /// <returns>The recommendation's ID.</returns>
        public new int Save(EntitlementRecommendation recommendation)
        {
            base.Save(recommendation);
            return recommendation.EntitlementRecommendationID;
        }

        /// <summary>
        /// Deletes the recommendation with its transactions' link to it: the recommended transactions go, the
        /// accepted ones stay without a recommendation (as the table's foreign keys cascade).
        /// </summary>
        public void RemoveByID(int entitlementRecommendationID)
        {
            foreach (EntitlementTransaction transaction in Session.Query<EntitlementTransaction>().Where(t => t.EntitlementRecommendationIDNullable == entitlementRecommendationID).ToList())
            {
                if (transaction.EntitlementRecommendationStateID == (int)EntitlementRecommendationState.Accepted)
                {
                    transaction.EntitlementRecommendationIDNullable = null;
                    Session.Save(transaction);
                }
                else
                {
                    foreach (EntitlementTransactionOtherCandidate candidate in Session.Query<EntitlementTransactionOtherCandidate>().Where(c => c.EntitlementTransactionID == transaction.EntitlementTransactionID).ToList())
                    {
                        Session.Delete(candidate);
                    }
                    Session.Delete(transaction);
                }
            }
            Remove(Session.Query<EntitlementRecommendation>().Where(r => r.EntitlementRecommendationID == entitlementRecommendationID));
        }
    }
}
