using System.Collections.Generic;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// Assets covered by contracts.
    /// </summary>
    public class AssetContractCollection : List<AssetContract>
    {
    }
}
