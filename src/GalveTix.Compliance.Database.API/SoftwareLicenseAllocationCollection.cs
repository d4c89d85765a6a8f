using System.Collections.Generic;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A list of rows of SoftwareLicenseAllocation.
    /// </summary>
    public class SoftwareLicenseAllocationCollection : List<SoftwareLicenseAllocation>
    {
    }
}
