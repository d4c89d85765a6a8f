using System.Collections.Generic;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A list of rows of SoftwareTitleLicense.
    /// </summary>
    public class SoftwareTitleLicenseCollection : List<SoftwareTitleLicense>
    {
    }
}
