using System.Collections.Generic;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A list of rows of PurchaseOrder.
    /// </summary>
    public class PurchaseOrderCollection : List<PurchaseOrder>
    {
    }
}
