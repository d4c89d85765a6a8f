namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// Part of LicenseEditModel: ownership.
    /// </summary>
    public class LicenseEditModel_Ownership
    {
    }
}
