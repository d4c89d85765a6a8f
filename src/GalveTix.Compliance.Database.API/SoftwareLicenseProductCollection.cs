using System.Collections.Generic;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A list of rows of SoftwareLicenseProduct.
    /// </summary>
    public class SoftwareLicenseProductCollection : List<SoftwareLicenseProduct>
    {
    }
}
