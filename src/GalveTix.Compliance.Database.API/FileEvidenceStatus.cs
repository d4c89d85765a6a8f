namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The status of a file evidence: found on computers by inventory, or not (dbo.FileEvidenceStatus).
    /// </summary>
    public enum FileEvidenceStatus
    {
        Discovered = 1,
        Inactive = 2
    }
}
