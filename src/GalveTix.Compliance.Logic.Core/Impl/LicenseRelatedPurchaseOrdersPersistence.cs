/*
 * Saves purchase order lines as entitlement transactions on each of several licences and writes a
 * licence history entry when a line is linked or unlinked. For each line with a purchase order
 * detail ID and each licence, it looks up the stored transaction, deletes it if the line is marked
 * deleted, and otherwise creates or updates it. It then copies the stored ID back onto the line.
 * Queries, saves and history writes all go through the one XPO session taken from the database
 * layer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalveTix.Compliance.Database.API;
using GalveTix.Database.API;
using GalveTix.Database.Xpo;

namespace GalveTix.Compliance.Logic.Core.Impl
{
    /// <summary>
    /// Loads and saves the purchase order lines of licences: the entitlement transactions that give each licence entitlements.
    /// </summary>
    public class LicenseRelatedPurchaseOrdersPersistence
    {
        private readonly XpoSession m_Session;
        private readonly ComplianceHistoryWriter m_History;

        public LicenseRelatedPurchaseOrdersPersistence(IComplianceDatabaseLayer databaseLayer)
        {
            m_Session = databaseLayer.GetXpoSession();
            m_History = new ComplianceHistoryWriter(m_Session, "SoftwareLicense");
        }

        /// <summary>
        /// Links each purchase order line to each licence with the entitlements of its transaction adjustment, and unlinks
        /// the transactions marked deleted.
        /// </summary>
        public void SaveRelatedPurchaseOrderDetails(IEnumerable<LicensePODetailTransactionInfo> purchaseOrderDetails, int[] licenseIDs)
        {
            // Lines whose PurchaseOrderDetailID is zero are skipped for every licence.
            foreach (LicensePODetailTransactionInfo detail in purchaseOrderDetails.Where(d => d.PurchaseOrderDetailID != 0))
            {
                foreach (int licenseID in licenseIDs)
                {
                    // The lookup is always limited to the current licence; it matches by the
                    // line's transaction ID when that is non-zero, otherwise by its purchase order
                    // detail ID.
                    EntitlementTransaction stored = m_Session.Query<EntitlementTransaction>().FirstOrDefault(t =>
                        t.SoftwareLicenseID == licenseID
                        && (detail.EntitlementTransactionID != 0 ? t.EntitlementTransactionID == detail.EntitlementTransactionID : t.PurchaseOrderDetailID == detail.PurchaseOrderDetailID));
                    if (detail.ModifyState == DatabaseObject.ModifyStates.Deleted)
                    {
                        // A deleted line with no stored transaction writes no history.
                        if (stored != null)
                        {
                            m_Session.Delete(stored);
                            m_History.Write(licenseID, "Updated", "PurchaseOrderDetail", detail.PurchaseOrderDetailID, null);
                        }
                        continue;
                    }
                    bool isNew = stored == null;
                    stored = stored ?? new EntitlementTransaction { SoftwareLicenseID = licenseID, PurchaseOrderDetailID = detail.PurchaseOrderDetailID };
                    // A non-null transaction adjustment wins; if it is null and the effective
                    // quantity is 5, Quantity becomes 5.
                    stored.Quantity = Convert.ToInt32(detail.TransactionAdjustment ?? (object)detail.EffectiveQuantity);
                    stored.EntitlementRecommendationStateID = Convert.ToInt32(detail.EntitlementTransactionStateID);
                    m_Session.Save(stored);
                    // With several licences, the line ends up holding the ID of the transaction
                    // saved for the last licence.
                    detail.EntitlementTransactionID = stored.EntitlementTransactionID;
                    // Updates to an existing transaction write no history; the detail ID and null
                    // swap places relative to the delete entry.
                    if (isNew)
                    {
                        m_History.Write(licenseID, "Updated", "PurchaseOrderDetail", null, detail.PurchaseOrderDetailID);
                    }
                }
            }
        }
    }
}
