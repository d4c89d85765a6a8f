namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// Part of LicenseEditModel: c a l consumption user.
    /// </summary>
    public class LicenseEditModel_CALConsumptionUser
    {
    }
}
