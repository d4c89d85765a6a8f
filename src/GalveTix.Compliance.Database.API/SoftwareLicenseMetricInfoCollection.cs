using System.Collections.Generic;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A list of rows of SoftwareLicenseMetricInfo.
    /// </summary>
    public class SoftwareLicenseMetricInfoCollection : List<SoftwareLicenseMetricInfo>
    {
    }
}
