using System;
using System.Linq;
using GalveTix.Compliance.Database.API;
using GalveTix.Compliance.Logic.Core.API;
using GalveTix.Database.Xpo;

namespace GalveTix.Compliance.Logic.Core.Impl
{
    /// <summary>
    /// Loads and saves purchase orders through their property adapters, and records their history.
    /// </summary>
    public class PurchaseOrderPersistence
    {
        private readonly XpoSession m_Session;
        private readonly ComplianceHistoryWriter m_History;

        public PurchaseOrderPersistence(IComplianceDatabaseLayer databaseLayer)
        {
            m_Session = databaseLayer.GetXpoSession();
            m_History = new ComplianceHistoryWriter(m_Session, "PurchaseOrder");
        }

        /// <summary>
        /// The properties of the purchase order, or those of a new order where the ID is 0.
        /// </summary>
        public PurchaseOrderPropertyAdapter GetPropertyAdapter(int purchaseOrderID)
        {
            PurchaseOrder order = purchaseOrderID == 0 ? new PurchaseOrder() : GetPurchaseOrder(m_Session, purchaseOrderID);
            var adapter = new PurchaseOrderPropertyAdapter(order);
            adapter.Vendor = order.VendorID == null ? null : m_Session.Query<Vendor>().FirstOrDefault(v => v.VendorID == order.VendorID);
            return adapter;
        }

        /// <summary>
        /// Creates the purchase order where the ID is 0, else writes the adapter's row over the stored one.
        /// </summary>
        /// <returns>The order's ID.</returns>
        public int Save(ref PurchaseOrderPropertyAdapter adapter, int purchaseOrderID)
        {
            PurchaseOrder order = adapter.PurchaseOrder;
            if (purchaseOrderID == 0)
            {
                order.CreationUser = ComplianceHistoryWriter.OperatorLogin;
                order.CreationDate = DateTime.Now;
            }
            m_Session.Save(order);
            m_History.Write(order.PurchaseOrderID, purchaseOrderID == 0 ? "Created" : "Updated");
            return order.PurchaseOrderID;
        }

        internal static PurchaseOrder GetPurchaseOrder(XpoSession session, int purchaseOrderID)
        {
            PurchaseOrder order = session.Query<PurchaseOrder>().FirstOrDefault(o => o.PurchaseOrderID == purchaseOrderID);
            if (order == null)
            {
                throw new ArgumentException("There is no purchase order " + purchaseOrderID + ".", "purchaseOrderID");
            }
            return order;
        }
    }
}
