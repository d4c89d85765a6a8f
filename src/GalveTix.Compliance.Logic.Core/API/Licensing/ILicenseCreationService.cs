using GalveTix.Compliance.Database.API;
using GalveTix.Compliance.Logic.Core.API.InfosAndCollections;

namespace GalveTix.Compliance.Logic.Core.API.Licensing
{
    /// <summary>
    /// Creates licences from templates.
    /// </summary>
    public interface ILicenseCreationService
    {
        /// <summary>
        /// Creates the licence with its applications, use rights and entitlements.
        /// </summary>
        /// <returns>The stored licence.</returns>
        SoftwareLicense CreateLicense(LicenseCreation creation);
    }
}
