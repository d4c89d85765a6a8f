using System.Collections.Generic;
using System.Linq;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A list of rows of PurchaseOrderDetail.
    /// </summary>
    public class PurchaseOrderDetailCollection : List<PurchaseOrderDetail>
    {
        /// <summary>
        /// The IDs of the lines.
        /// </summary>
        public int[] CollateIDs()
        {
            return this.Select(d => d.PurchaseOrderDetailID).ToArray();
        }
    }
}
