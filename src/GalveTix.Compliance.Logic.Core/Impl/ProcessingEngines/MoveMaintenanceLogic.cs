/*
 * Ranks other licences as targets for moving expiring maintenance. Every other licence in the
 * session is read, and those already holding transactions for all of the given purchase lines are
 * dropped. Each remaining licence is scored on four matches with the source licence, and only
 * those matching by name or by application are kept and sorted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalveTix.Compliance.Database.API;
using GalveTix.Compliance.Logic.Core.API.InfosAndCollections;
using GalveTix.Database.Xpo;

namespace GalveTix.Compliance.Logic.Core.Impl.ProcessingEngines
{
    /// <summary>
    /// Recommends licences to which expiring maintenance may move.
    /// </summary>
    public class MoveMaintenanceLogic
    {
        private readonly XpoSession m_Session;

        public MoveMaintenanceLogic(IComplianceDatabaseLayer databaseLayer)
        {
            m_Session = databaseLayer.GetXpoSession();
        }

        /// <summary>
        /// The other licences that share the licence's name or one of its applications, best match first: those that
        /// match in more of name, application, maintenance settings and enterprise groups come first, then by name.
        /// Licences that already hold all the purchase order lines are left out.
        /// </summary>
        public IList<MoveMaintenanceCandidate> GetRecommendedLicenseToMoveMaintenance(int[] purchaseOrderDetailIDs, int licenseId)
        {
            SoftwareLicense license = m_Session.GetObjectByKey<SoftwareLicense>(licenseId);
            if (license == null)
            {
                throw new ArgumentException("There is no licence with ID " + licenseId + ".", "licenseId");
            }
            var titles = new HashSet<int>(m_Session.Query<SoftwareTitleLicense>().Where(t => t.SoftwareLicenseID == licenseId).Select(t => t.SoftwareTitleID));
            // All entitlement transactions are read once and filtered in memory for each licence.
            List<EntitlementTransaction> transactions = m_Session.Query<EntitlementTransaction>().ToList();

            var candidates = new List<MoveMaintenanceCandidate>();
            foreach (SoftwareLicense other in m_Session.Query<SoftwareLicense>().Where(l => l.SoftwareLicenseID != licenseId))
            {
                int otherID = other.SoftwareLicenseID;
                if (purchaseOrderDetailIDs.Length > 0
                    && purchaseOrderDetailIDs.All(id => transactions.Any(t => t.SoftwareLicenseID == otherID && t.PurchaseOrderDetailID == id)))
                {
                    continue;
                }
                var candidate = new MoveMaintenanceCandidate
                {
                    SoftwareLicenseID = otherID,
                    Name = other.Name,
                    SoftwareLicensePurchased = transactions.Where(t => t.SoftwareLicenseID == otherID).Sum(t => t.Quantity) + other.NumberPurchased.GetValueOrDefault(),
                    LicenseNameMatched = String.Equals((other.Name ?? String.Empty).Trim(), (license.Name ?? String.Empty).Trim(), StringComparison.OrdinalIgnoreCase),
                    PrimaryApplicationMatched = m_Session.Query<SoftwareTitleLicense>().Any(t => t.SoftwareLicenseID == otherID && titles.Contains(t.SoftwareTitleID)),
                    MaintenanceSettingsMatched = other.AllowMaintenanceToExpire == license.AllowMaintenanceToExpire,
                    EnterpriseGroupMatched = other.LocationID == license.LocationID && other.BusinessUnitID == license.BusinessUnitID && other.CostCenterID == license.CostCenterID
                };
                if (candidate.LicenseNameMatched || candidate.PrimaryApplicationMatched)
                {
                    candidates.Add(candidate);
                }
            }
            // The score is how many of the four flags hold, from 0 to 4, highest first; name and
            // then ID break ties, so the order is fixed.
            return candidates
                .OrderByDescending(c => new[] { c.LicenseNameMatched, c.PrimaryApplicationMatched, c.MaintenanceSettingsMatched, c.EnterpriseGroupMatched }.Count(m => m))
                .ThenBy(c => c.Name)
                .ThenBy(c => c.SoftwareLicenseID)
                .ToList();
        }
    }
}
