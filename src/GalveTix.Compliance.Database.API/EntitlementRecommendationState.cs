namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The state of a recommended change to a licence's entitlements.
    /// </summary>
    public enum EntitlementRecommendationState
    {
        SoftwareLicenseDelete = 1
    }
}
