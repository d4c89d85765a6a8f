/*
 * Gives access to the types of purchase order lines through the TableBase members only, gathering
 * results into a plain List of rows.
 */
using System.Collections.Generic;
using System.Linq;
using GalveTix.Database.Xpo;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The types of purchase order lines.
    /// </summary>
    public class PurchaseOrderDetailTypeTable : TableBase<PurchaseOrderDetailType, List<PurchaseOrderDetailType>>
    {
        public PurchaseOrderDetailTypeTable(XpoSession session)
            : base(session)
        {
        }
    }
}
