using System.Collections.Generic;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A list of rows of PurchaseProgram.
    /// </summary>
    public class PurchaseProgramCollection : List<PurchaseProgram>
    {
    }
}
