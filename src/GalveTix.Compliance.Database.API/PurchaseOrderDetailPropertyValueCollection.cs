using System.Collections.Generic;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A list of rows of PurchaseOrderDetailPropertyValue.
    /// </summary>
    public class PurchaseOrderDetailPropertyValueCollection : List<PurchaseOrderDetailPropertyValue>
    {
    }
}
