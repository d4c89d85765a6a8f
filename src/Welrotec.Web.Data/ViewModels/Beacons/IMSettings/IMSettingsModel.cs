namespace Welrotec.Web.Data.ViewModels.Beacons.IMSettings
{
    public interface IMSettingsModel
    {
    }
}
