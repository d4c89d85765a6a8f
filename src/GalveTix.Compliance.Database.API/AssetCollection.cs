using System.Collections.Generic;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A list of rows of Asset.
    /// </summary>
    public class AssetCollection : List<Asset>
    {
    }
}
