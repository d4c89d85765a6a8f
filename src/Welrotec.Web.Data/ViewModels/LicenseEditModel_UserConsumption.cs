namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// Part of LicenseEditModel: user consumption.
    /// </summary>
    public class LicenseEditModel_UserConsumption
    {
    }
}
