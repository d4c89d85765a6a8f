using System.Collections.Generic;
using System.Linq;
using GalveTix.Database.Xpo;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The purchase orders.
    /// </summary>
    public class PurchaseOrderTable : TableBase<PurchaseOrder, PurchaseOrderCollection>
    {
        public PurchaseOrderTable(XpoSession session)
            : base(session)
        {
        }

        public PurchaseOrder GetByID(int purchaseOrderID)
        {
            return Session.Query<PurchaseOrder>().FirstOrDefault(o => o.PurchaseOrderID == purchaseOrderID);
        }

        /// <summary>
        /// The purchase orders of the number.
        /// </summary>
        public PurchaseOrderCollection GetAllByNo(string purchaseOrderNo)
        {
            return Collect(Session.Query<PurchaseOrder>().Where(o => o.PurchaseOrderNo == purchaseOrderNo));
        }

        /// <summary>
        /// Stores the purchase order.
        /// </summary>
        /// <returns>The order's ID.</returns>
        public new int Save(PurchaseOrder purchaseOrder)
        {
            base.Save(purchaseOrder);
            return purchaseOrder.PurchaseOrderID;
        }
    }
}
