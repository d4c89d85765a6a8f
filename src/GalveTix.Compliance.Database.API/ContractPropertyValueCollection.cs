using System.Collections.Generic;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// Custom property values of contracts.
    /// </summary>
    public class ContractPropertyValueCollection : List<ContractPropertyValue>
    {
    }
}
