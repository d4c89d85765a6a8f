using System.Collections.Generic;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A list of rows of Document.
    /// </summary>
    public class DocumentCollection : List<Document>
    {
    }
}
