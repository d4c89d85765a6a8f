namespace Welrotec.Web.Data.ViewModels.Tenants
{
    /// <summary>
    /// The tenant that a request's host name or tenant UID leads to: none named, one named but not found, or the
    /// tenant found with the domain it was found by.
    /// </summary>
    public class DomainTenancyResult
    {
        /// <summary>
        /// The request names no tenant.
        /// </summary>
        public static readonly DomainTenancyResult NotPresent = new DomainTenancyResult(false, true, null, null);

        /// <summary>
        /// The request names a tenant that is not known.
        /// </summary>
        public static readonly DomainTenancyResult TenantNotFound = new DomainTenancyResult(true, false, null, null);

        private DomainTenancyResult(bool isPresent, bool isFound, string tenantUID, string domain)
        {
            IsPresent = isPresent;
            IsFound = isFound;
            TenantUID = tenantUID;
            Domain = domain;
        }

        /// <summary>
        /// The tenant found, with the domain it was found by.
        /// </summary>
        public static DomainTenancyResult For(string tenantUID, string domain = null)
        {
            return new DomainTenancyResult(true, true, tenantUID, domain);
        }

        public bool IsPresent { get; private set; }

        public bool IsFound { get; private set; }

        public string TenantUID { get; private set; }

        public string Domain { get; private set; }
    }
}
