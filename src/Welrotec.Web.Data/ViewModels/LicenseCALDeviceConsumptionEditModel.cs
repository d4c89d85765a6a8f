namespace Welrotec.Web.Data.ViewModels
{
    public class LicenseCALDeviceConsumptionEditModel
    {
    }
}
