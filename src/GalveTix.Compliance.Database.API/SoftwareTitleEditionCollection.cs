using System.Collections.Generic;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A list of rows of SoftwareTitleEdition.
    /// </summary>
    public class SoftwareTitleEditionCollection : List<SoftwareTitleEdition>
    {
    }
}
