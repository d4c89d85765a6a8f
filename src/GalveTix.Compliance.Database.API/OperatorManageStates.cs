namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// How operators manage an application (its status); the values are those of SoftwareTitleAction.
    /// </summary>
    public enum OperatorManageStates
    {
        Discovered = 1,
        Read = 2,
        UserManaged = 3,
        Deployed = 4,
        Deferred = 6,
        Excluded = 7
    }
}
