/*
 * Recalculates entitlement recommendations for each requested purchase order detail that is not
 * deferred. It first removes the detail's transactions that are not Accepted. If the detail still
 * has a positive available quantity and at least one licence name matches its item description, it
 * saves one recommendation and one Recommended transaction for the whole available quantity. These
 * go to the matching licence with the lowest ID, with an other-candidate row for each further
 * match. Accepted transactions are never touched. The summary counts the details processed and the
 * details recommended.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalveTix.Compliance.Database.API;
using GalveTix.Database.Xpo;
using Welrotec.Web.Data.ViewModels.Purchases;

namespace GalveTix.Compliance.Logic.Core.Impl
{
    /// <summary>
    /// Recalculates the entitlement recommendations of purchases: the licences whose name is the purchase's description
    /// are its candidates; the first becomes the recommended transaction of the entitlements still available, the others
    /// its other candidates.
    /// </summary>
    public class EntitlementProcessingEngine
    {
        private readonly IComplianceDatabaseLayer m_DatabaseLayer;
        private readonly XpoSession m_Session;

        /// <param name="databaseLayer">The tenant's database layer.</param>
        /// <param name="scheduled">Whether the engine runs as the scheduled recalculation job rather than for an operator; it works the same way for both.</param>
        public EntitlementProcessingEngine(IComplianceDatabaseLayer databaseLayer, bool scheduled)
        {
            m_DatabaseLayer = databaseLayer;
            m_Session = databaseLayer.GetXpoSession();
        }

        /// <summary>
        /// Drops the open recommendations of the purchases that are not deferred and recommends anew.
        /// </summary>
        public EntitlementTransactionRecalculationSummary Recalculate(int[] purchaseOrderDetailIDs)
        {
            // Null IDs become an empty set, which processes nothing and returns zero counts.
            // Duplicate IDs collapse to one.
            var ids = new HashSet<int>(purchaseOrderDetailIDs ?? new int[0]);
            var summary = new EntitlementTransactionRecalculationSummary();
            // All licences are read once and matched in memory for every detail.
            List<SoftwareLicense> licenses = m_Session.Query<SoftwareLicense>().ToList();
            foreach (PurchaseOrderDetail detail in m_Session.Query<PurchaseOrderDetail>().Where(d => ids.Contains(d.PurchaseOrderDetailID) && !d.Deferred).ToList())
            {
                // Counts every non-deferred detail, whether or not it ends up with a
                // recommendation.
                summary.PurchaseCount++;
                foreach (EntitlementTransaction open in m_Session.Query<EntitlementTransaction>()
                    .Where(t => t.PurchaseOrderDetailID == detail.PurchaseOrderDetailID && t.EntitlementRecommendationStateID != (int)EntitlementRecommendationState.Accepted).ToList())
                {
                    // A transaction tied to a recommendation is removed through the recommendation
                    // layer by that recommendation's ID. A transaction without one is deleted
                    // directly.
                    if (!open.IsEntitlementRecommendationIDNull)
                    {
                        m_DatabaseLayer.EntitlementRecommendation.RemoveByID(open.EntitlementRecommendationID);
                    }
                    else
                    {
                        m_Session.Delete(open);
                    }
                }
                // Read after the open transactions are cleared.
                int available = m_DatabaseLayer.Procedures.PurchaseOrderDetailAvailableEffectiveQuantity(detail.PurchaseOrderDetailID);
                // Both sides are trimmed and compared ignoring case, and a null description counts
                // as empty. For example, " Office Pro " matches "office pro". A licence with an
                // empty name never matches, and ordering by ID makes the lowest ID first.
                List<SoftwareLicense> candidates = licenses
                    .Where(l => !String.IsNullOrEmpty(l.Name) && String.Equals(l.Name.Trim(), (detail.ItemDescription ?? String.Empty).Trim(), StringComparison.OrdinalIgnoreCase))
                    .OrderBy(l => l.SoftwareLicenseID)
                    .ToList();
                // Skipping here still leaves the old open transactions removed, so the detail ends
                // with no recommendation.
                if (available <= 0 || candidates.Count == 0)
                {
                    continue;
                }
                var recommendation = new EntitlementRecommendation
                {
                    SoftwareLicenseIDNullable = candidates[0].SoftwareLicenseID,
                    EntitlementRecommendationStateID = (int)EntitlementRecommendationState.Recommended,
                    MaintenanceDefinition = new GalveTix.Compliance.Logic.Core.API.MaintenanceDefinition().CreateEncrypted()
                };
                // Saved before the transaction so that its ID can be stored there.
                m_DatabaseLayer.EntitlementRecommendation.Save(recommendation);
                // For an available quantity of 5, the adjustment is 5. OtherCandidates is set only
                // when two or more licences matched.
                var transaction = new EntitlementTransaction
                {
                    PurchaseOrderDetailID = detail.PurchaseOrderDetailID,
                    SoftwareLicenseID = candidates[0].SoftwareLicenseID,
                    EntitlementRecommendationID = recommendation.EntitlementRecommendationID,
                    EntitlementTransactionTypeID = (int)EntitlementTransactionType.Recommended,
                    EntitlementRecommendationStateID = (int)EntitlementRecommendationState.Recommended,
                    Adjustment = available,
                    LicenseNameMatched = true,
                    OtherCandidates = candidates.Count > 1
                };
                m_Session.Save(transaction);
                foreach (SoftwareLicense other in candidates.Skip(1))
                {
                    m_Session.Save(new EntitlementTransactionOtherCandidate
                    {
                        EntitlementTransactionID = transaction.EntitlementTransactionID,
                        SoftwareLicenseID = other.SoftwareLicenseID,
                        LicenseNameMatched = true
                    });
                }
                // Counts only the details that got a recommendation.
                summary.RecommendedCount++;
            }
            return summary;
        }
    }
}
