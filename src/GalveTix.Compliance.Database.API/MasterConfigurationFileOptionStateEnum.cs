namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// Which revision of the inventory settings the agents use.
    /// </summary>
    public enum MasterConfigurationFileOptionStateEnum
    {
        LatestRevision = 1,

        SelectedRevision = 2
    }
}
