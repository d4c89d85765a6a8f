using System.Collections.Generic;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A list of rows of ContractUseRightIBM.
    /// </summary>
    public class ContractUseRightIBMCollection : List<ContractUseRightIBM>
    {
    }
}
