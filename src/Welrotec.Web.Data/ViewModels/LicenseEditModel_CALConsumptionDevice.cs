namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// Part of LicenseEditModel: c a l consumption device.
    /// </summary>
    public class LicenseEditModel_CALConsumptionDevice
    {
    }
}
