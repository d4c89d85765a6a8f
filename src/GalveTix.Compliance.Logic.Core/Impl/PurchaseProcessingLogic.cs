/*
 * Moves entitlement quantities between licences for each purchase order line, and takes purchase
 * order lines out of processing or puts them back. Every method works through the one XpoSession
 * taken from the database layer, and no call order is needed between them. TransferEntitlements
 * takes quantity from the source licence's transaction and adds it to the target's, creating the
 * target transaction when there is none, and writes history under "SoftwareLicense" keyed by
 * licence ID. DeferPurchases flags the lines and deletes their non-accepted transactions, along
 * with those transactions' other candidates and any recommendation left without a transaction.
 * UndoDeferPurchases only clears the flag, and neither defer method writes history.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalveTix.Compliance.Database.API;
using GalveTix.Database.Xpo;

namespace GalveTix.Compliance.Logic.Core.Impl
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
            /// <summary>
            /// The purchase order line whose transactions are matched on both licences.
            /// </summary>
            public int PurchaseOrderDetailID { get; set; }

            /// <summary>
            /// A zero quantity is skipped by TransferEntitlements and nothing is looked up for it.
            /// </summary>
            public int TransferQuantity { get; set; }
        }

        private readonly XpoSession m_Session;
        private readonly ComplianceHistoryWriter m_History;

        public PurchaseProcessingLogic(IComplianceDatabaseLayer databaseLayer)
        {
            m_Session = databaseLayer.GetXpoSession();
            // History entries are keyed by the licence IDs passed to TransferEntitlements.
            m_History = new ComplianceHistoryWriter(m_Session, "SoftwareLicense");
        }

        /// <summary>
        /// Moves the entitlements of each purchase order line from the one licence's entitlement transaction to the
        /// other's (made where it has none); a transaction left with no entitlements is dropped.
        /// </summary>
        public void TransferEntitlements(int fromLicenseID, int toLicenseID, IEnumerable<EntitlementTransactionTransfer> transfers)
        {
            // Each transfer is applied in turn, so when a later transfer throws, Save or Delete
            // has already been called for the earlier ones.
            foreach (EntitlementTransactionTransfer transfer in transfers.Where(t => t.TransferQuantity != 0))
            {
                EntitlementTransaction source = m_Session.Query<EntitlementTransaction>()
                    .FirstOrDefault(t => t.SoftwareLicenseID == fromLicenseID && t.PurchaseOrderDetailID == transfer.PurchaseOrderDetailID);
                // Example: a source holding 3 with a transfer of 5 throws, while a source holding
                // 5 with a transfer of 5 passes and is then emptied.
                if (source == null || source.Quantity < transfer.TransferQuantity)
                {
                    throw new InvalidOperationException("The licence " + fromLicenseID + " does not hold " + transfer.TransferQuantity
                        + " entitlements of the purchase order line " + transfer.PurchaseOrderDetailID + ".");
                }
                // When the target licence has no transaction for this line, a new one is made
                // through EntitlementTransaction.Accepted.
                EntitlementTransaction target = m_Session.Query<EntitlementTransaction>()
                    .FirstOrDefault(t => t.SoftwareLicenseID == toLicenseID && t.PurchaseOrderDetailID == transfer.PurchaseOrderDetailID)
                    ?? EntitlementTransaction.Accepted(transfer.PurchaseOrderDetailID, toLicenseID);

                // Example: source 5, target 2, transfer 3 gives source 2 and target 5.
                source.Quantity -= transfer.TransferQuantity;
                target.Quantity += transfer.TransferQuantity;
                if (source.Quantity == 0)
                {
                    // An emptied source is deleted rather than kept at zero.
                    m_Session.Delete(source);
                }
                else
                {
                    m_Session.Save(source);
                }
                m_Session.Save(target);
                // The source is already reduced, so its old quantity is rebuilt by adding the
                // transfer back. From the example: old 2+3=5, new 2. A deleted source is recorded
                // with a new value of 0.
                m_History.Write(fromLicenseID, "Updated", "PurchaseOrderDetail " + transfer.PurchaseOrderDetailID, source.Quantity + transfer.TransferQuantity, source.Quantity);
                // The target's old quantity is its new one less the transfer: 5-3=2.
                m_History.Write(toLicenseID, "Updated", "PurchaseOrderDetail " + transfer.PurchaseOrderDetailID, target.Quantity - transfer.TransferQuantity, target.Quantity);
            }
        }
    
        /// <summary>
        /// Defers the purchases: they are left out of processing until they are moved back to pending; their open
        /// (not accepted) transactions and recommendations are dropped.
        /// </summary>
        public void DeferPurchases(int[] purchaseOrderDetailIDs)
        {
            // A null array counts as empty, and duplicate IDs collapse into one.
            var ids = new HashSet<int>(purchaseOrderDetailIDs ?? new int[0]);
            // The list is built before any Save, so the loop does not enumerate the query while
            // the session changes. Lines that are already deferred are saved again.
            foreach (PurchaseOrderDetail detail in m_Session.Query<PurchaseOrderDetail>().Where(d => ids.Contains(d.PurchaseOrderDetailID)).ToList())
            {
                detail.Deferred = true;
                m_Session.Save(detail);
            }
            // Only transactions that are not in the Accepted state are removed. Accepted ones stay
            // with the deferred line.
            foreach (EntitlementTransaction open in m_Session.Query<EntitlementTransaction>()
                .Where(t => ids.Contains(t.PurchaseOrderDetailID) && t.EntitlementRecommendationStateID != (int)EntitlementRecommendationState.Accepted).ToList())
            {
                // A transaction's other candidates are deleted before the transaction itself.
                foreach (EntitlementTransactionOtherCandidate candidate in m_Session.Query<EntitlementTransactionOtherCandidate>().Where(c => c.EntitlementTransactionID == open.EntitlementTransactionID).ToList())
                {
                    m_Session.Delete(candidate);
                }
                m_Session.Delete(open);
                // The ID is read from the deleted object, which is still in memory.
                int? recommendationID = open.EntitlementRecommendationIDNullable;
                // The recommendation is deleted only when the query finds no transaction still
                // referring to it.
                if (recommendationID != null && !m_Session.Query<EntitlementTransaction>().Any(t => t.EntitlementRecommendationIDNullable == recommendationID))
                {
                    foreach (EntitlementRecommendation recommendation in m_Session.Query<EntitlementRecommendation>().Where(r => r.EntitlementRecommendationID == recommendationID).ToList())
                    {
                        m_Session.Delete(recommendation);
                    }
                }
            }
        }

        /// <summary>
        /// Moves the deferred purchases back to pending.
        /// </summary>
        public void UndoDeferPurchases(int[] purchaseOrderDetailIDs)
        {
            // Unknown IDs and lines that are not deferred are left alone.
            var ids = new HashSet<int>(purchaseOrderDetailIDs ?? new int[0]);
            foreach (PurchaseOrderDetail detail in m_Session.Query<PurchaseOrderDetail>().Where(d => ids.Contains(d.PurchaseOrderDetailID) && d.Deferred).ToList())
            {
                detail.Deferred = false;
                m_Session.Save(detail);
            }
        }
    }
}
