namespace Welrotec.Web.Data.ViewModels.Beacons
{
    /// <summary>
    /// The choices of the master configuration file drop-down; the values are those of the option states
    /// (MasterConfigurationFileOptionStateEnum) that the inventory settings save.
    /// </summary>
    public enum MasterConfigurationFileSelectionEnum
    {
        LatestVersion = 1,
        PreviousVersion = 2
    }
}
