namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The status of an access evidence: found accessed by inventory, or not (dbo.AccessEvidenceStatus).
    /// </summary>
    public enum DataAccessEvidenceStatus
    {
        Discovered = 1,
        Inactive = 2
    }
}
