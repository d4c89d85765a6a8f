using System.Collections.Generic;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A set of virtual desktop catalogs.
    /// </summary>
    public class VDICatalogCollection : List<VDICatalog>
    {
    }
}
