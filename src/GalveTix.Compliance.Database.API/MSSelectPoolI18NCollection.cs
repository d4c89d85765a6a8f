using System.Collections.Generic;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A list of rows of MSSelectPoolI18N.
    /// </summary>
    public class MSSelectPoolI18NCollection : List<MSSelectPoolI18N>
    {
    }
}
