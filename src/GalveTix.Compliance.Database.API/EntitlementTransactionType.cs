namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The kind of an entitlement transaction.
    /// </summary>
    public enum EntitlementTransactionType
    {
        Recommended = 1,
        Other = 2,
        RecommendedSubscriptionCreateNew = 3
    }
}
