namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The statuses of computers (the ComplianceComputerStatus table).
    /// </summary>
    public enum ComplianceComputerStatus
    {
        Active = 1,
        Ignored = 2,
        Archived = 3,
        Deleted = 4,
        OUT_OF_SCOPE = 5
    }
}
