using System.Collections.Generic;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A list of rows of SoftwareTitleLicenseInfo.
    /// </summary>
    public class SoftwareTitleLicenseInfoCollection : List<SoftwareTitleLicenseInfo>
    {
    }
}
