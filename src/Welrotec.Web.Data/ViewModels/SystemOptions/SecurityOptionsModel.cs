namespace Welrotec.Web.Data.ViewModels.SystemOptions
{
    public class SecurityOptionsModel
    {
    }
}
