namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// Part of TemplateUsageRight: license type.
    /// </summary>
    public class TemplateUsageRight_LicenseType
    {
    }
}
