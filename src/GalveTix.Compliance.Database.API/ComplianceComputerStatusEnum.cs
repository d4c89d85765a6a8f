namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The statuses of computers that the core logic sets.
    /// </summary>
    public enum ComplianceComputerStatusEnum
    {
        Active = 1,
        Ignored = 2,
        Archived = 3
    }
}
