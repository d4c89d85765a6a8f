namespace Welrotec.Web.Logic.Services.IMSettings
{
    public interface IMSettingsModel
    {
    }
}
