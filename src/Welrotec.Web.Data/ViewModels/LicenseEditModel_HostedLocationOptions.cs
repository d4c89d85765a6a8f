namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// Part of LicenseEditModel_UseRights: hosted location options.
    /// </summary>
    public class LicenseEditModel_HostedLocationOptions
    {
    }
}
