namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// Part of LicenseEditModel: enterprise consumption.
    /// </summary>
    public class LicenseEditModel_EnterpriseConsumption
    {
    }
}
