using System.Collections.Generic;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A list of rows of EntitlementTransaction.
    /// </summary>
    public class EntitlementTransactionCollection : List<EntitlementTransaction>
    {
    }
}
