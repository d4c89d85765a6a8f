namespace Welrotec.Web.Data.ViewModels.Purchases
{
    /// <summary>
    /// What a recalculation of the entitlement recommendations of purchases found.
    /// </summary>
    public class EntitlementTransactionRecalculationSummary
    {
        /// <summary>
        /// The number of purchases recalculated.
        /// </summary>
        public int PurchaseCount { get; set; }

        /// <summary>
        /// The number of purchases for which a licence is recommended.
        /// </summary>
        public int RecommendedCount { get; set; }
    }
}
