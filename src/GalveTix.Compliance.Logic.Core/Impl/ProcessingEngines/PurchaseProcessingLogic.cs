using System;
using System.Collections.Generic;
using System.Linq;
using GalveTix.Compliance.Database.API;
using GalveTix.Database.Xpo;

namespace GalveTix.Compliance.Logic.Core.Impl.ProcessingEngines
{
    /// <summary>
    /// Processes purchases: transfers entitlements between licences.
    /// </summary>
    public class PurchaseProcessingLogic
    {
        /// <summary>
        /// A number of entitlements of a purchase order line to move from one licence to another.
        /// </summary>
        public class EntitlementTransactionTransfer
        {
            public int PurchaseOrderDetailID { get; set; }

            public int TransferQuantity { get; set; }
        }

        private readonly XpoSession m_Session;
        private readonly ComplianceHistoryWriter m_History;

        public PurchaseProcessingLogic(IComplianceDatabaseLayer databaseLayer)
        {
            m_Session = databaseLayer.GetXpoSession();
            m_History = new ComplianceHistoryWriter(m_Session, "SoftwareLicense");
        }

        /// <summary>
        /// Moves the entitlements of each purchase order line from the one licence's entitlement transaction to the
        /// other's (made where it has none); a transaction left with no entitlements is dropped.
        /// </summary>
        public void TransferEntitlements(int fromLicenseID, int toLicenseID, IEnumerable<EntitlementTransactionTransfer> transfers)
        {
            foreach (EntitlementTransactionTransfer transfer in transfers.Where(t => t.TransferQuantity != 0))
            {
                EntitlementTransaction source = m_Session.Query<EntitlementTransaction>()
                    .FirstOrDefault(t => t.SoftwareLicenseID == fromLicenseID && t.PurchaseOrderDetailID == transfer.PurchaseOrderDetailID);
                if (source == null || source.Quantity < transfer.TransferQuantity)
                {
                    throw new InvalidOperationException("The licence " + fromLicenseID + " does not hold " + transfer.TransferQuantity
                        + " entitlements of the purchase order line " + transfer.PurchaseOrderDetailID + ".");
                }
                EntitlementTransaction target = m_Session.Query<EntitlementTransaction>()
                    .FirstOrDefault(t => t.SoftwareLicenseID == toLicenseID && t.PurchaseOrderDetailID == transfer.PurchaseOrderDetailID)
                    ?? new EntitlementTransaction { SoftwareLicenseID = toLicenseID, PurchaseOrderDetailID = transfer.PurchaseOrderDetailID };

                source.Quantity -= transfer.TransferQuantity;
                target.Quantity += transfer.TransferQuantity;
                if (source.Quantity == 0)
                {
                    m_Session.Delete(source);
                }
                else
                {
                    m_Session.Save(source);
                }
                m_Session.Save(target);
                m_History.Write(fromLicenseID, "Updated", "PurchaseOrderDetail " + transfer.PurchaseOrderDetailID, source.Quantity + transfer.TransferQuantity, source.Quantity);
                m_History.Write(toLicenseID, "Updated", "PurchaseOrderDetail " + transfer.PurchaseOrderDetailID, target.Quantity - transfer.TransferQuantity, target.Quantity);
            }
        }
    }
}
