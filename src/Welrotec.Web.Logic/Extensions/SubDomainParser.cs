using System;

namespace Welrotec.Web.Logic.Extensions
{
    /// <summary>
    /// Reads the tenant's domain from a host name such as "tenant.site.example": the first label of a host name of
    /// more than two labels.
    /// </summary>
    public class SubDomainParser : ISubDomainParser
    {
        public string GetTenantDomain(string hostname)
        {
            if (String.IsNullOrEmpty(hostname))
            {
                return null;
            }

            string host = hostname.Split(':')[0].Trim();
            string[] labels = host.Split('.');
            return labels.Length > 2 && labels[0].Length > 0 ? labels[0].ToLowerInvariant() : null;
        }
    }
}
