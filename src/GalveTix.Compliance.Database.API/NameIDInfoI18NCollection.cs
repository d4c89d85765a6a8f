using System.Collections.Generic;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// IDs with their names.
    /// </summary>
    public class NameIDInfoI18NCollection : List<NameIDInfoI18N>
    {
    }
}
