namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// The details of the product's licence: the company, the product's version, the end of the subscription and
    /// the integrations that it licenses.
    /// </summary>
    public class FNMPLicenseDetailsModel
    {
        public string CompanyName { get; set; }

        public string ProductVersion { get; set; }

        public string ProductInformationalVersion { get; set; }

        public string SubscriptionEndDate { get; set; }

        public string ShareAnonymousData { get; set; }

        public bool IsServiceNowIntegrationLicensed { get; set; }

        public string IsFnmpAPIIntegrationLicensed { get; set; }

        public bool IsSaasManagerIntegrationLicensed { get; set; }
    }
}
