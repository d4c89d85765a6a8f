using System.Collections.Generic;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A list of rows of AlertInfo.
    /// </summary>
    public class AlertInfoCollection : List<AlertInfo>
    {
    }
}
