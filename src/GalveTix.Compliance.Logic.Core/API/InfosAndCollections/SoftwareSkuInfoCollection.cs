using System.Collections.Generic;

namespace GalveTix.Compliance.Logic.Core.API.InfosAndCollections
{
    /// <summary>
    /// A list of SKUs found by their part number.
    /// </summary>
    public class SoftwareSkuInfoCollection : List<SoftwareSkuInfo>
    {
    }
}
