using System.Collections.Generic;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A list of rows of AssetInfo.
    /// </summary>
    public class AssetInfoCollection : List<AssetInfo>
    {
    }
}
