using System.Collections.Generic;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A list of rows of AssetPropertyValue.
    /// </summary>
    public class AssetPropertyValueCollection : List<AssetPropertyValue>
    {
    }
}
