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

        /// <summary>
        /// Whether the rights are shared, as those of a points rule of the Application Recognition Library.
        /// </summary>
        public bool IsShared { get; set; }

        public bool SelectedCloudServiceProviders { get; set; }
    }
}
