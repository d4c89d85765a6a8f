namespace Welrotec.Web.Data.ViewModels.Beacons.IMSettings
{
    /// <summary>
    /// Which inventory agents are upgraded to a newer version.
    /// </summary>
    public enum AgentUpgradeModeTypes
    {
        None,
        All,
        ApproveAutomatically
    }
}
