namespace GalveTix.Compliance.Logic.Core.API.InfosAndCollections
{
    /// <summary>
    /// Part of LicenseCreation: license template.
    /// </summary>
    public class LicenseCreation_LicenseTemplate
    {
    }
}
