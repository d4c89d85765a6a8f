using System.Collections.Generic;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A list of rows of SoftwareTitleActionInfo.
    /// </summary>
    public class SoftwareTitleActionInfoCollection : List<SoftwareTitleActionInfo>
    {
    }
}
