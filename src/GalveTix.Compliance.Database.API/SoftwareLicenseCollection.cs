using System.Collections.Generic;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A list of rows of SoftwareLicense.
    /// </summary>
    public class SoftwareLicenseCollection : List<SoftwareLicense>
    {
    }
}
