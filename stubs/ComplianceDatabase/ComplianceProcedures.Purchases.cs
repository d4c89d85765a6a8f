// Stand-in for the product's SQL Server compliance database (part of the database stand-in in
// stubs/ComplianceDatabase): the stored procedures of purchases, each computing its answer from the stored rows.
using System;
using System.Collections.Generic;
using System.Linq;
using GalveTix.Compliance.Database.API;
using GalveTix.Database.Xpo;

namespace GalveTix.Compliance.Database.Impl.API
{
    public partial class ComplianceProcedures
    {
        /// <summary>
        /// dbo.PurchaseOrderDetailGetMany
        /// </summary>
        public PurchaseOrderDetailCollection PurchaseOrderDetailGetMany(int[] purchaseOrderDetailIDs)
        {
            var ids = new HashSet<int>(purchaseOrderDetailIDs ?? new int[0]);
            var details = new PurchaseOrderDetailCollection();
            details.AddRange(m_Layer.GetXpoSession().Query<PurchaseOrderDetail>().Where(d => ids.Contains(d.PurchaseOrderDetailID)).OrderBy(d => d.PurchaseOrderDetailID));
            return details;
        }

        /// <summary>
        /// dbo.PurchaseOrderGetMany
        /// </summary>
        public PurchaseOrderCollection PurchaseOrderGetMany(int[] purchaseOrderIDs)
        {
            var ids = new HashSet<int>(purchaseOrderIDs ?? new int[0]);
            var orders = new PurchaseOrderCollection();
            orders.AddRange(m_Layer.GetXpoSession().Query<PurchaseOrder>().Where(o => ids.Contains(o.PurchaseOrderID)).OrderBy(o => o.PurchaseOrderID));
            return orders;
        }

        /// <summary>
        /// dbo.PurchaseOrderDetailDeleteMany
        /// </summary>
        public void PurchaseOrderDetailDeleteMany(int[] purchaseOrderDetailIDs, bool deleteEmptyPurchaseOrders)
        {
            XpoSession session = m_Layer.GetXpoSession();
            var ids = new HashSet<int>(purchaseOrderDetailIDs ?? new int[0]);
            List<PurchaseOrderDetail> details = session.Query<PurchaseOrderDetail>().Where(d => ids.Contains(d.PurchaseOrderDetailID)).ToList();
            List<EntitlementTransaction> transactions = session.Query<EntitlementTransaction>().Where(t => ids.Contains(t.PurchaseOrderDetailID)).ToList();
            var transactionIDs = new HashSet<int>(transactions.Select(t => t.EntitlementTransactionID));
            var recommendationIDs = new HashSet<int>(transactions.Where(t => t.EntitlementRecommendationIDNullable != null).Select(t => t.EntitlementRecommendationID));
            DeleteAll(session, session.Query<EntitlementTransactionOtherCandidate>().Where(c => transactionIDs.Contains(c.EntitlementTransactionID)));
            DeleteAll(session, transactions);
            DeleteAll(session, session.Query<EntitlementRecommendation>().Where(r => recommendationIDs.Contains(r.EntitlementRecommendationID)
                && !session.Query<EntitlementTransaction>().Any(t => t.EntitlementRecommendationIDNullable == r.EntitlementRecommendationID)));
            DeleteAll(session, session.Query<PurchaseOrderDetailPropertyValue>().Where(v => ids.Contains(v.PurchaseOrderDetailID)));
            DeleteAll(session, session.Query<Alert>().Where(a => a.PurchaseOrderDetailIDNullable != null && ids.Contains(a.PurchaseOrderDetailIDNullable.Value)));
            foreach (Asset asset in session.Query<Asset>().Where(a => a.PurchaseOrderDetailID != null && ids.Contains(a.PurchaseOrderDetailID.Value)).ToList())
            {
                asset.PurchaseOrderDetailID = null;
                session.Save(asset);
            }
            var orderIDs = new HashSet<int>(details.Select(d => d.PurchaseOrderID));
            DeleteAll(session, details);
            if (deleteEmptyPurchaseOrders)
            {
                DeleteAll(session, session.Query<PurchaseOrder>().Where(o => orderIDs.Contains(o.PurchaseOrderID)
                    && !session.Query<PurchaseOrderDetail>().Any(d => d.PurchaseOrderID == o.PurchaseOrderID)));
            }
        }

        /// <summary>
        /// dbo.GetNextSequenceNumberForPurchaseOrderLine
        /// </summary>
        public int GetNextSequenceNumberForPurchaseOrderLine(int purchaseOrderID)
        {
            return m_Layer.GetXpoSession().Query<PurchaseOrderDetail>().Where(d => d.PurchaseOrderID == purchaseOrderID)
                .Select(d => d.SequenceNumber).DefaultIfEmpty(0).Max() + 1;
        }

        /// <summary>
        /// dbo.PurchaseOrderDetailAvailableEffectiveQuantity
        /// </summary>
        public int PurchaseOrderDetailAvailableEffectiveQuantity(int purchaseOrderDetailID)
        {
            XpoSession session = m_Layer.GetXpoSession();
            PurchaseOrderDetail detail = session.Query<PurchaseOrderDetail>().FirstOrDefault(d => d.PurchaseOrderDetailID == purchaseOrderDetailID);
            if (detail == null)
            {
                return 0;
            }
            int given = session.Query<EntitlementTransaction>()
                .Where(t => t.PurchaseOrderDetailID == purchaseOrderDetailID && t.EntitlementRecommendationStateID == (int)EntitlementRecommendationState.Accepted)
                .Sum(t => (int?)t.Quantity) ?? 0;
            return Math.Max(0, ComplianceDatabase.EffectiveQuantity(detail) - given);
        }

        /// <summary>
        /// dbo.GetAlertsByPurchaseOrderDetailIDs
        /// </summary>
        public AlertInfoCollection GetAlertsByPurchaseOrderDetailIDs(int[] purchaseOrderDetailIDs)
        {
            return AlertsAbout(m_Layer.GetXpoSession(), a => a.PurchaseOrderDetailIDNullable, purchaseOrderDetailIDs);
        }

        /// <summary>
        /// dbo.EntitlementTransactionGetManyByPurchaseOrderDetailID
        /// </summary>
        public EntitlementTransactionCollection EntitlementTransactionGetManyByPurchaseOrderDetailID(int[] purchaseOrderDetailIDs, bool acceptedOnly)
        {
            var ids = new HashSet<int>(purchaseOrderDetailIDs ?? new int[0]);
            var transactions = new EntitlementTransactionCollection();
            transactions.AddRange(m_Layer.GetXpoSession().Query<EntitlementTransaction>()
                .Where(t => ids.Contains(t.PurchaseOrderDetailID) && (!acceptedOnly || t.EntitlementRecommendationStateID == (int)EntitlementRecommendationState.Accepted))
                .OrderBy(t => t.EntitlementTransactionID));
            return transactions;
        }

        /// <summary>
        /// dbo.EntitlementTransactionGetAllByManyIDs
        /// </summary>
        public EntitlementTransactionCollection EntitlementTransactionGetAllByManyIDs(int[] entitlementTransactionIDs)
        {
            var ids = new HashSet<int>(entitlementTransactionIDs ?? new int[0]);
            var transactions = new EntitlementTransactionCollection();
            transactions.AddRange(m_Layer.GetXpoSession().Query<EntitlementTransaction>().Where(t => ids.Contains(t.EntitlementTransactionID)).OrderBy(t => t.EntitlementTransactionID));
            return transactions;
        }

        /// <summary>
        /// dbo.SoftwareSkuGetAllByManyIDs
        /// </summary>
        public SoftwareSkuCollection SoftwareSkuGetAllByManyIDs(int[] softwareSkuIDs)
        {
            var ids = new HashSet<int>(softwareSkuIDs ?? new int[0]);
            var skus = new SoftwareSkuCollection();
            skus.AddRange(m_Layer.GetXpoSession().Query<SoftwareSku>().Where(s => ids.Contains(s.SoftwareSkuID)).OrderBy(s => s.SoftwareSkuID));
            return skus;
        }

        /// <summary>
        /// dbo.SoftwareLicenseGetAllByManySoftwareLicenseID
        /// </summary>
        public SoftwareLicenseCollection SoftwareLicenseGetAllByManySoftwareLicenseID(int[] softwareLicenseIDs)
        {
            var ids = new HashSet<int>(softwareLicenseIDs ?? new int[0]);
            var licenses = new SoftwareLicenseCollection();
            licenses.AddRange(m_Layer.GetXpoSession().Query<SoftwareLicense>().Where(l => ids.Contains(l.SoftwareLicenseID)).OrderBy(l => l.SoftwareLicenseID));
            return licenses;
        }

        /// <summary>
        /// dbo.SoftwareTitleLicenseGetByManySoftwareTitleIDs
        /// </summary>
        public SoftwareTitleLicenseCollection SoftwareTitleLicenseGetByManySoftwareTitleIDs(int[] softwareTitleIDs)
        {
            var ids = new HashSet<int>(softwareTitleIDs ?? new int[0]);
            var links = new SoftwareTitleLicenseCollection();
            links.AddRange(m_Layer.GetXpoSession().Query<SoftwareTitleLicense>().Where(l => ids.Contains(l.SoftwareTitleID)));
            return links;
        }

        /// <summary>
        /// dbo.MSSelectPoolGetAllI18N
        /// </summary>
        public MSSelectPoolI18NCollection MSSelectPoolGetAllI18N()
        {
            var pools = new MSSelectPoolI18NCollection();
            pools.AddRange(m_Layer.GetXpoSession().Query<MSSelectPoolI18N>().OrderBy(p => p.MSSelectPoolID));
            return pools;
        }

        /// <summary>
        /// dbo.CurrencyRateInfoGetMany: the rates of the IDs, as the view dbo.CurrencyRateInfo gives them.
        /// </summary>
        public CurrencyRateInfoCollection CurrencyRateInfoGetMany(int[] currencyRateIDs, bool includeCurrency, bool includeInactive)
        {
            var ids = new HashSet<int>(currencyRateIDs ?? new int[0]);
            var rates = new CurrencyRateInfoCollection();
            rates.AddRange(m_Layer.GetXpoSession().Query<CurrencyRateInfo>().Where(r => ids.Contains(r.CurrencyRateID)));
            return rates;
        }

        /// <summary>
        /// dbo.ReCalculateSoftwareTitlesByUpDownGradeRights: the titles that the licence's up- and downgrade rights added
        /// to it (see <see cref="ReApplySoftwareTitlesByUpDownGradeRights"/>). The stand-in answers the call with a licence;
        /// the title filters of the other arguments are not applied.
        /// </summary>
        public SoftwareTitleInfoWithReasonCollection ReCalculateSoftwareTitlesByUpDownGradeRights(int softwareTitleID, bool downgradeOnly, int? softwareTitleProductID,
            bool includeVersions, bool includeEditions, int? versionID, bool greaterThanEqual, int? editionID, bool appTitle, string appVersion,
            bool upgrade, bool downgrade, DateTime? maintenanceEndDate, bool maintenanceNotProvided, int? tenantID, int softwareLicenseID)
        {
            XpoSession session = m_Layer.GetXpoSession();
            var titleIDs = new HashSet<int>(session.Query<SoftwareTitleLicense>().Where(l => l.SoftwareLicenseID == softwareLicenseID && l.AddedByUpDownGradeRights).Select(l => l.SoftwareTitleID));
            var titles = new SoftwareTitleInfoWithReasonCollection();
            titles.AddRange(session.Query<SoftwareTitle>().Where(t => titleIDs.Contains(t.SoftwareTitleID)).OrderBy(t => t.SoftwareTitleID).ToList()
                .Select(t => new SoftwareTitleInfoWithReason { SoftwareTitleID = t.SoftwareTitleID, SoftwareTitleName = t.FullName, Reason = "UpDownGradeRights" }));
            return titles;
        }
    }
}
