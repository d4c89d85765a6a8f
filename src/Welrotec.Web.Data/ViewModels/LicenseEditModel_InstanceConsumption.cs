namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// Part of LicenseEditModel: instance consumption.
    /// </summary>
    public class LicenseEditModel_InstanceConsumption
    {
    }
}
