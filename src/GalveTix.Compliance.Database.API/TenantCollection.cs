using System.Collections.Generic;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A list of rows of Tenant.
    /// </summary>
    public class TenantCollection : List<Tenant>
    {
    }
}
