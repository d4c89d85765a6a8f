using System.Collections.Generic;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// Statuses of contracts.
    /// </summary>
    public class ContractStatusCollection : List<ContractStatus>
    {
    }
}
