using System.Collections.Generic;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A list of rows of SoftwareLicenseCloudServiceProvider.
    /// </summary>
    public class SoftwareLicenseCloudServiceProviderCollection : List<SoftwareLicenseCloudServiceProvider>
    {
    }
}
