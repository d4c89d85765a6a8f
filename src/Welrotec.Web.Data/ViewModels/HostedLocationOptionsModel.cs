namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// -
    /// </summary>
    public class HostedLocationOptionsModel
    {
        public bool AnyCloudServiceProviders { get; set; }

        public string CloudHostingProviders { get; set; }

        public string OnPremises { get; set; }

        public string SelectedCloudServiceProviders { get; set; }
    }
}
