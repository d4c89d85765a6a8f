namespace Welrotec.Web.Logic.Extensions
{
    /// <summary>
    /// Reads the tenant's domain from the host name of a request.
    /// </summary>
    public interface ISubDomainParser
    {
        /// <summary>
        /// The tenant's domain that the host name names (its first label, below the site's own domain), or null where it names none.
        /// </summary>
        string GetTenantDomain(string hostname);
    }
}
