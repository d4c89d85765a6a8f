using System.Collections.Generic;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// Licence keys.
    /// </summary>
    public class SoftwareLicenseKeyCollection : List<SoftwareLicenseKey>
    {
    }
}
