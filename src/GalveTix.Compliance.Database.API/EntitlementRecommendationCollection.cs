/*
 * Holds EntitlementRecommendation rows as a list, either empty or filled from a sequence.
 */
using System.Collections.Generic;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A list of rows of EntitlementRecommendation.
    /// </summary>
    public class EntitlementRecommendationCollection : List<EntitlementRecommendation>
    {
        public EntitlementRecommendationCollection()
        {
        }

        /// <summary>
        /// Copies the rows in their order; a null sequence throws, as List's constructor does.
        /// </summary>
        public EntitlementRecommendationCollection(IEnumerable<EntitlementRecommendation> rows)
            : base(rows)
        {
        }
    }
}
