using System.Collections.Generic;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// Vendors related to contracts.
    /// </summary>
    public class ContractVendorCollection : List<ContractVendor>
    {
    }
}
