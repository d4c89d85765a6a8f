using System.Collections.Generic;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A list of rows of ContractTypeInfo.
    /// </summary>
    public class ContractTypeInfoCollection : List<ContractTypeInfo>
    {
    }
}
