using System;
using GalveTix.Compliance.Database.API;

namespace GalveTix.Compliance.Logic.Core.API
{
    /// <summary>
    /// The properties of a purchase order, as the core logic loads and saves them. The order's own properties read
    /// and write its row.
    /// </summary>
    public class PurchaseOrderPropertyAdapter
    {
        public PurchaseOrderPropertyAdapter(PurchaseOrder purchaseOrder)
        {
            PurchaseOrder = purchaseOrder;
            AccessAllowed = PropertyAdapterAccess.Read | PropertyAdapterAccess.Write;
        }

        /// <summary>
        /// The order's row.
        /// </summary>
        public PurchaseOrder PurchaseOrder { get; private set; }

        public PropertyAdapterAccess AccessAllowed { get; set; }

        public int PurchaseOrderID
        {
            get { return PurchaseOrder.PurchaseOrderID; }
        }

        public string PurchaseOrderNo
        {
            get { return PurchaseOrder.PurchaseOrderNo; }
            set { PurchaseOrder.PurchaseOrderNo = value; }
        }

        /// <summary>
        /// The date of the order; null where it has none.
        /// </summary>
        public DateTime? PurchaseOrderDate
        {
            get { return PurchaseOrder.PurchaseOrderDate == DateTime.MinValue ? (DateTime?)null : PurchaseOrder.PurchaseOrderDate; }
            set { PurchaseOrder.PurchaseOrderDate = value.GetValueOrDefault(DateTime.MinValue); }
        }

        /// <summary>
        /// The vendor of the order, where it has one.
        /// </summary>
        public Vendor Vendor { get; set; }
    }
}
