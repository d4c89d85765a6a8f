using System.Collections.Generic;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A list of rows of SoftwareLicensePurchaseType.
    /// </summary>
    public class SoftwareLicensePurchaseTypeCollection : List<SoftwareLicensePurchaseType>
    {
    }
}
