namespace Welrotec.Web.Data.ViewModels.SystemHealth
{
    public class LicenseReconcileHealthStatusModel
    {
    }
}
