namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// Where the inventory of a computer or cluster came from.
    /// </summary>
    public enum SourceType
    {
        ManuallyEntered = 1
    }
}
