using System.Collections.Generic;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A list of rows of SoftwareLicenseType.
    /// </summary>
    public class SoftwareLicenseTypeCollection : List<SoftwareLicenseType>
    {
    }
}
