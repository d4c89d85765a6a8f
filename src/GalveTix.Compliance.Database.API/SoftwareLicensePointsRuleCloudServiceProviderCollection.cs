using System.Collections.Generic;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A list of rows of SoftwareLicensePointsRuleCloudServiceProvider.
    /// </summary>
    public class SoftwareLicensePointsRuleCloudServiceProviderCollection : List<SoftwareLicensePointsRuleCloudServiceProvider>
    {
    }
}
