namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// How many entitlement transactions a run applied or rolled back, and how many failed.
    /// </summary>
    public class EntitlementTransactionResultSummary
    {
        public int SuccessCount { get; set; }

        public int FailureCount { get; set; }
    }
}
