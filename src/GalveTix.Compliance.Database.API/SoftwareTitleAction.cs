namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The statuses that an operator can give an application.
    /// </summary>
    public enum SoftwareTitleAction
    {
        Discovered = 1,
        Read = 2,
        UserManaged = 3,
        Deployed = 4,
        Canceled = 5,
        Deferred = 6,
        Excluded = 7
    }
}
