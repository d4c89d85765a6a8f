namespace Welrotec.Web.Data.ViewModels.CognosLicense
{
    public class CognosLicense
    {
    }
}
