using GalveTix.Compliance.Database.API;
namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// Where licensed software may run: on the premises or with cloud service providers.
    /// </summary>
    public class HostedLocationOptionsModel
    {
        public bool AnyCloudServiceProviders { get; set; }

        public CloudServiceProviderCollection CloudHostingProviders { get; set; }

        public bool OnPremises { get; set; }

        public string SelectedCloudServiceProviders { get; set; }
    }
}
