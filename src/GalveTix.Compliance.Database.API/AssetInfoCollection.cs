using System.Collections.Generic;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// Assets related to an object.
    /// </summary>
    public class AssetInfoCollection : List<AssetInfo>
    {
    }
}
