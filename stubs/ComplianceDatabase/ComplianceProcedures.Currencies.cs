// Stand-in for the product's SQL Server compliance database (part of the database stand-in in
// stubs/ComplianceDatabase): the stored procedures of the currencies, each computing its answer from the stored rows.
using System.Collections.Generic;
using System.Linq;
using GalveTix.Compliance.Database.API;
using GalveTix.Database.Xpo;

namespace GalveTix.Compliance.Database.Impl.API
{
    public partial class ComplianceProcedures
    {
        /// <summary>
        /// dbo.IsSingleCurrencyMode: whether no more than one currency is active.
        /// </summary>
        public bool IsSingleCurrencyMode()
        {
            return m_Layer.GetXpoSession().Query<Currency>().Count(c => c.IsActive) <= 1;
        }

        /// <summary>
        /// dbo.CurrencyOrSnapshotIsInUsed: whether a price of a licence or a purchase order line holds a rate
        /// of the currency (where given) in the snapshot (where given).
        /// </summary>
        public bool CurrencyOrSnapshotIsInUsed(int? currencyID, int? snapshotID)
        {
            XpoSession session = m_Layer.GetXpoSession();
            var rateIDs = new HashSet<int>(session.Query<CurrencyRate>()
                .Where(r => (currencyID == null || r.CurrencyID == currencyID) && (snapshotID == null || r.SnapshotID == snapshotID))
                .Select(r => r.CurrencyRateID));
            IEnumerable<int?> usedRateIDs = session.Query<PurchaseOrderDetail>()
                .SelectMany(d => new[] { d.UnitPriceRateID, d.SalesTaxRateID, d.ShippingAndHandlingRateID, d.TotalPriceRateID })
                .Concat(session.Query<SoftwareLicense>()
                    .SelectMany(l => new[] { l.PurchasePriceRateID, l.ResalePriceRateID, l.ChargeBackPriceRateID }));
            return usedRateIDs.Any(id => id.HasValue && rateIDs.Contains(id.Value));
        }
    }
}
