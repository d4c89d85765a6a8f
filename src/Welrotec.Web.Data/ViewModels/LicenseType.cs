namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// Licence types that the web application treats apart, by their IDs.
    /// </summary>
    public enum LicenseType
    {
        TVOnlyLicense = 6,

        SubscriptionforLicenseOnly,

        OracleApplicationPackage
    }
}
