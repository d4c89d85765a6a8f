namespace Welrotec.Web.Data.ViewModels.Applications
{
    public class ApplicationLicenseConsumptionListModel
    {
    }
}
