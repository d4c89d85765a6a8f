using System.Collections.Generic;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// Documents with their changes.
    /// </summary>
    public class DocumentInfoCollection : List<DocumentInfo>
    {
    }
}
