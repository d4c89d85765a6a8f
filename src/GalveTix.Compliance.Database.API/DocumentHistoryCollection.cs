using System.Collections.Generic;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A list of rows of DocumentHistory.
    /// </summary>
    public class DocumentHistoryCollection : List<DocumentHistory>
    {
    }
}
