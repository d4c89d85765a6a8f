namespace Welrotec.Web.Data.ViewModels.LicensingSettings
{
    public class BatchProcessPendingModel
    {
    }
}
