using System.Collections.Generic;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A list of rows of SoftwareLicenseExemptionReasonInfo.
    /// </summary>
    public class SoftwareLicenseExemptionReasonInfoCollection : List<SoftwareLicenseExemptionReasonInfo>
    {
    }
}
