using System.Collections.Generic;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// Cloud service providers.
    /// </summary>
    public class CloudServiceProviderCollection : List<CloudServiceProvider>
    {
    }
}
