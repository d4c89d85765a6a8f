namespace Welrotec.Web.Data.ViewModels.Beacons.IMSettings
{
    public enum AgentUpgradeModeTypes
    {
    }
}
