namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The statuses of computers, as the computer lists show them.
    /// </summary>
    public enum ComputerStatus
    {
        Active = 1,
        IgnoreList = 2,
        Archived = 3
    }
}
