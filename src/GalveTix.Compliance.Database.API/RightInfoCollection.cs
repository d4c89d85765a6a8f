using System.Collections.Generic;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// Rights.
    /// </summary>
    public class RightInfoCollection : List<RightInfo>
    {
    }
}
