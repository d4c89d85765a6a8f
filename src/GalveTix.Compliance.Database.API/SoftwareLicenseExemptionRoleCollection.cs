using System.Collections.Generic;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A list of rows of SoftwareLicenseExemptionRole.
    /// </summary>
    public class SoftwareLicenseExemptionRoleCollection : List<SoftwareLicenseExemptionRole>
    {
    }
}
