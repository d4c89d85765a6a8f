using System.Collections.Generic;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A list of rows of ContractUseRight.
    /// </summary>
    public class ContractUseRightCollection : List<ContractUseRight>
    {
    }
}
