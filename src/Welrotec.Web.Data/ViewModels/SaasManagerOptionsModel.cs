namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// The SaaS Manager integration's options: the address of its pages, in which {orgId} and {licenseId}
    /// stand for the tenant's organization and a licence (the tenant setting that the licence edit page reads).
    /// </summary>
    public class SaasManagerOptionsModel
    {
        public string SaasManagerUrl { get; set; }
    }
}
