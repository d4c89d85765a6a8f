namespace Welrotec.Web.Core.Configuration
{
    public interface ISystemSettingKeys
    {
    }
}
