namespace Welrotec.Web.Data.ViewModels.Beacons
{
    /// <summary>
    /// The inventory settings of the beacons and agents, as they are edited.
    /// </summary>
    public class IMSettingsModel
    {
    }
}
