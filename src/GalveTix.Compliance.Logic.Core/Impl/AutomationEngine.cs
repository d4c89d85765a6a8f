/*
 * Moves purchase entitlement transactions between the recommended and accepted states and keeps
 * their licences' quantities and history in step. ExecuteManual sets an accepted transaction's
 * Quantity to its Adjustment. RollbackTransactionsManual moves the Quantity back into Adjustment
 * and zeroes it. Both write a history row for each changed transaction through one shared writer,
 * then pass the touched licences to UpdateAlertsRelatedTo.
 * UpdateEntitlementsInfluencedByBaselinePurchase recomputes the quantities of a licence's other
 * accepted transactions against a baseline order's date, all through the one session taken from
 * the database layer at construction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalveTix.Compliance.Database.API;
using GalveTix.Database.Xpo;

namespace GalveTix.Compliance.Logic.Core.Impl
{
    /// <summary>
    /// Applies the entitlement recommendations of purchases to their licences and rolls them back: an accepted
    /// transaction gives its licence its adjustment (its quantity), a rolled back one gives nothing.
    /// </summary>
    public class AutomationEngine
    {
        private readonly IComplianceDatabaseLayer m_DatabaseLayer;
        /// <summary>
        /// Taken once in the constructor; every query and save of the engine, and the history
        /// writer, share this session.
        /// </summary>
        private readonly XpoSession m_Session;
        private readonly ComplianceHistoryWriter m_History;

        /// <param name="databaseLayer">The tenant's database layer.</param>
        /// <param name="scheduled">Whether the engine runs as the scheduled processing job rather than for an operator; it works the same way for both.</param>
        public AutomationEngine(IComplianceDatabaseLayer databaseLayer, bool scheduled)
        {
            m_DatabaseLayer = databaseLayer;
            m_Session = databaseLayer.GetXpoSession();
            // The history writer is bound to the same session and to the licence entity name, so
            // each Write call records a change against a licence ID.
            m_History = new ComplianceHistoryWriter(m_Session, "SoftwareLicense");
        }

        /// <summary>
        /// Accepts the recommended transactions of the purchases that name a licence, and their recommendations; a
        /// transaction without a licence fails. The alerts of the licences are updated.
        /// </summary>
        public EntitlementTransactionResultSummary ExecuteManual(int[] purchaseOrderDetailIDs)
        {
            // A null array is treated as empty, so nothing matches and an empty summary comes
            // back; duplicate IDs collapse in the set.
            var ids = new HashSet<int>(purchaseOrderDetailIDs ?? new int[0]);
            var summary = new EntitlementTransactionResultSummary();
            // Only transactions still in the recommended state are picked up, so lines that are
            // already accepted count as neither a success nor a failure.
            List<EntitlementTransaction> transactions = m_Session.Query<EntitlementTransaction>()
                .Where(t => ids.Contains(t.PurchaseOrderDetailID) && t.EntitlementRecommendationStateID == (int)EntitlementRecommendationState.Recommended)
                .ToList();
            var accepted = new List<EntitlementTransaction>();
            foreach (EntitlementTransaction transaction in transactions)
            {
                // Both checks are needed: a null nullable ID and a zero ID each mean there is no
                // licence to credit. Such a transaction is counted as a failure and left
                // unchanged.
                if (transaction.SoftwareLicenseIDNullable == null || transaction.SoftwareLicenseID == 0)
                {
                    summary.FailureCount++;
                    continue;
                }
                // The previous quantity is kept for the history row. Example: Quantity 0 and
                // Adjustment 5 become Quantity 5, logged as 0 to 5.
                int old = transaction.Quantity;
                transaction.Quantity = transaction.Adjustment;
                transaction.EntitlementRecommendationStateID = (int)EntitlementRecommendationState.Accepted;
                m_Session.Save(transaction);
                m_History.Write(transaction.SoftwareLicenseID, "Updated", "PurchaseOrderDetail " + transaction.PurchaseOrderDetailID, old, transaction.Quantity);
                accepted.Add(transaction);
                summary.SuccessCount++;
            }
            // Each distinct recommendation touched by an accepted transaction is checked once;
            // transactions without a recommendation are skipped.
            foreach (int recommendationID in accepted.Where(t => !t.IsEntitlementRecommendationIDNull).Select(t => t.EntitlementRecommendationID).Distinct())
            {
                // A recommendation becomes accepted only when none of its transactions remains in
                // another state; if one of three is still recommended, the recommendation stays as
                // it is.
                if (!m_Session.Query<EntitlementTransaction>().Any(t => t.EntitlementRecommendationIDNullable == recommendationID
                    && t.EntitlementRecommendationStateID != (int)EntitlementRecommendationState.Accepted))
                {
                    EntitlementRecommendation recommendation = m_Session.Query<EntitlementRecommendation>().FirstOrDefault(r => r.EntitlementRecommendationID == recommendationID);
                    if (recommendation != null)
                    {
                        recommendation.EntitlementRecommendationStateID = (int)EntitlementRecommendationState.Accepted;
                        m_Session.Save(recommendation);
                    }
                }
            }
            // Alerts are refreshed only when something changed, so a call with no successes does
            // not reach the procedure.
            if (accepted.Count > 0)
            {
                UpdateAlertsRelatedTo(accepted);
            }
            return summary;
        }

        /// <summary>
        /// Rolls the accepted transactions back to recommended: their licences lose the entitlements they gave.
        /// </summary>
        public EntitlementTransactionResultSummary RollbackTransactionsManual(int[] entitlementTransactionIDs)
        {
            // A null array is treated as empty and duplicate IDs collapse, as in ExecuteManual.
            var ids = new HashSet<int>(entitlementTransactionIDs ?? new int[0]);
            var summary = new EntitlementTransactionResultSummary();
            var rolledBack = new List<EntitlementTransaction>();
            foreach (EntitlementTransaction transaction in m_Session.Query<EntitlementTransaction>().Where(t => ids.Contains(t.EntitlementTransactionID)).ToList())
            {
                // Only accepted transactions can be rolled back; any other state counts as a
                // failure and is not touched.
                if (transaction.EntitlementRecommendationStateID != (int)EntitlementRecommendationState.Accepted)
                {
                    summary.FailureCount++;
                    continue;
                }
                int old = transaction.Quantity;
                // The given quantity goes back into Adjustment so a later ExecuteManual can
                // restore it, while a zero Quantity keeps the existing Adjustment. Example:
                // Quantity 5, Adjustment 3 becomes Adjustment 5, Quantity 0; Quantity 0,
                // Adjustment 3 keeps Adjustment 3.
                transaction.Adjustment = transaction.Quantity != 0 ? transaction.Quantity : transaction.Adjustment;
                transaction.Quantity = 0;
                transaction.EntitlementRecommendationStateID = (int)EntitlementRecommendationState.Recommended;
                m_Session.Save(transaction);
                // Unlike acceptance, which waits for every transaction, a single rolled back
                // transaction returns its whole recommendation to recommended.
                if (!transaction.IsEntitlementRecommendationIDNull)
                {
                    EntitlementRecommendation recommendation = m_Session.Query<EntitlementRecommendation>().FirstOrDefault(r => r.EntitlementRecommendationID == transaction.EntitlementRecommendationID);
                    if (recommendation != null)
                    {
                        recommendation.EntitlementRecommendationStateID = (int)EntitlementRecommendationState.Recommended;
                        m_Session.Save(recommendation);
                    }
                }
                // The history row records the drop from the old quantity to 0 against the
                // transaction's licence.
                m_History.Write(transaction.SoftwareLicenseID, "Updated", "PurchaseOrderDetail " + transaction.PurchaseOrderDetailID, old, 0);
                rolledBack.Add(transaction);
                summary.SuccessCount++;
            }
            if (rolledBack.Count > 0)
            {
                UpdateAlertsRelatedTo(rolledBack);
            }
            return summary;
        }

        /// <summary>
        /// Updates the maintenance alerts of the licences of the transactions.
        /// </summary>
        public void UpdateAlertsRelatedTo(List<EntitlementTransaction> transactions)
        {
            // Transactions without a licence are ignored and each licence is passed once; for
            // example, transactions on licences 4, 4 and none give [4].
            int[] licenseIDs = transactions.Where(t => t.SoftwareLicenseIDNullable != null).Select(t => t.SoftwareLicenseID).Distinct().ToArray();
            // An empty set skips the procedure call.
            if (licenseIDs.Length > 0)
            {
                m_DatabaseLayer.Procedures.ProcessAlertsForSoftwareLicensesRelatedToMaintenancePurchases(licenseIDs);
            }
        }

        /// <summary>
        /// Where the purchase is a baseline purchase of the licence (its accepted transaction given), the licence's
        /// entitlements from purchases ordered up to the baseline's order date are counted in the baseline: their
        /// transactions give nothing more; those of later purchases give their adjustment.
        /// </summary>
        public void UpdateEntitlementsInfluencedByBaselinePurchase(EntitlementTransaction baselineTransaction, int softwareLicenseID, PurchaseOrderDetail purchaseOrderDetail, PurchaseOrder purchaseOrder)
        {
            // Nothing happens without an accepted baseline transaction, or when the purchase line
            // is not of the baseline type.
            if (baselineTransaction == null || purchaseOrderDetail.PurchaseOrderDetailTypeID != PurchaseOrderDetailType.Baseline)
            {
                return;
            }
            // Every order and order line is loaded into lookups, so each transaction's order date
            // is found by line ID and then order ID without a query per transaction.
            Dictionary<int, DateTime> orderDates = m_Session.Query<PurchaseOrder>().ToDictionary(o => o.PurchaseOrderID, o => o.PurchaseOrderDate);
            Dictionary<int, int> detailOrders = m_Session.Query<PurchaseOrderDetail>().ToDictionary(d => d.PurchaseOrderDetailID, d => d.PurchaseOrderID);
            // Only the licence's other accepted transactions are recomputed; the baseline
            // transaction keeps its own quantity.
            foreach (EntitlementTransaction transaction in m_Session.Query<EntitlementTransaction>()
                .Where(t => t.SoftwareLicenseIDNullable == softwareLicenseID && t.EntitlementRecommendationStateID == (int)EntitlementRecommendationState.Accepted
                    && t.EntitlementTransactionID != baselineTransaction.EntitlementTransactionID).ToList())
            {
                int orderID;
                DateTime orderDate;
                // A transaction whose line or order is not found in the lookups is left as it is.
                if (!detailOrders.TryGetValue(transaction.PurchaseOrderDetailID, out orderID) || !orderDates.TryGetValue(orderID, out orderDate))
                {
                    continue;
                }
                // Orders dated on or before the baseline order count as covered by the baseline
                // and give 0; later ones give their Adjustment. Example: with the baseline ordered
                // on day 10, a day 10 order gives 0, and a day 11 order with Adjustment 2 gives 2.
                int quantity = orderDate <= purchaseOrder.PurchaseOrderDate ? 0 : transaction.Adjustment;
                // Only changed quantities are saved and logged, so rerunning with the same
                // baseline adds no history rows.
                if (transaction.Quantity != quantity)
                {
                    m_History.Write(softwareLicenseID, "Updated", "PurchaseOrderDetail " + transaction.PurchaseOrderDetailID, transaction.Quantity, quantity);
                    transaction.Quantity = quantity;
                    m_Session.Save(transaction);
                }
            }
        }
    }
}
