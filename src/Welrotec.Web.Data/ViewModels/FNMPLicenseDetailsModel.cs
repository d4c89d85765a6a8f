/*
 * Lists the product's licence details: the licensed company, which integrations are licensed, the
 * product versions, the data sharing setting and the subscription end.
 */
namespace Welrotec.Web.Data.ViewModels
{
    public class FNMPLicenseDetailsModel
    {
        public string CompanyName { get; set; }

        /// <summary>
        /// Text, unlike the other two integration flags, which are bools.
        /// </summary>
        public string IsFnmpAPIIntegrationLicensed { get; set; }

        public bool IsSaasManagerIntegrationLicensed { get; set; }

        public bool IsServiceNowIntegrationLicensed { get; set; }

        public string ProductInformationalVersion { get; set; }

        public string ProductVersion { get; set; }

        public string ShareAnonymousData { get; set; }

        public string SubscriptionEndDate { get; set; }
    }
}
