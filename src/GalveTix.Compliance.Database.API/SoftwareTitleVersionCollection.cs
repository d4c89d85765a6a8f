using System.Collections.Generic;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A list of rows of SoftwareTitleVersion.
    /// </summary>
    public class SoftwareTitleVersionCollection : List<SoftwareTitleVersion>
    {
    }
}
