using System.Collections.Generic;

namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// The cloud service providers that the tenant knows, as the system options edit them.
    /// </summary>
    public class CloudServiceProvidersOptionsModel
    {
        public List<CloudServiceProviderOption> Providers { get; set; }
    }
}
