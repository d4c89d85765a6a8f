namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The state of a recommended change to a licence's entitlements.
    /// </summary>
    public enum EntitlementRecommendationState
    {
        SoftwareLicenseDelete = 1,
        Recommended = 2,
        RolledBack = 3,
        Accepted = 4
    }
}
