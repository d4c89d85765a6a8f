/*
 * Gives table access to the statuses of purchase order lines, with a plain List as its collection
 * type.
 */
using System.Collections.Generic;
using System.Linq;
using GalveTix.Database.Xpo;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The statuses of purchase order lines.
    /// </summary>
    public class PurchaseOrderDetailStatusTable : TableBase<PurchaseOrderDetailStatus, List<PurchaseOrderDetailStatus>>
    {
        /// <summary>
        /// The XPO session goes to TableBase, which holds it for the table's queries.
        /// </summary>
        public PurchaseOrderDetailStatusTable(XpoSession session)
            : base(session)
        {
        }
    }
}
