using System.Collections.Generic;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A list of rows of SoftwareSku.
    /// </summary>
    public class SoftwareSkuCollection : List<SoftwareSku>
    {
    }
}
