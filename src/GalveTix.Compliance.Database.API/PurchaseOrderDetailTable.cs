using System.Collections.Generic;
using System.Linq;
using GalveTix.Database.Xpo;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The lines of the purchase orders.
    /// </summary>
    public class PurchaseOrderDetailTable : TableBase<PurchaseOrderDetail, PurchaseOrderDetailCollection>
    {
        public PurchaseOrderDetailTable(XpoSession session)
            : base(session)
        {
        }

        /// <summary>
        /// The lines of the purchase order.
        /// </summary>
        public PurchaseOrderDetailCollection GetAllByPurchaseOrderID(int purchaseOrderID)
        {
            return Collect(Session.Query<PurchaseOrderDetail>().Where(d => d.PurchaseOrderID == purchaseOrderID));
        }
    }
}
