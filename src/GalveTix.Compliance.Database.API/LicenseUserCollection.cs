using System.Collections.Generic;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A list of rows of LicenseUser.
    /// </summary>
    public class LicenseUserCollection : List<LicenseUser>
    {
    }
}
