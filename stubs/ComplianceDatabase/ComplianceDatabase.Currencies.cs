// Stand-in for the product's SQL Server compliance database (part of the database stand-in in
// stubs/ComplianceDatabase): the views and stored procedures of the currencies, their exchange rates and
// the snapshots of rates, each computing its answer from the stored rows.
using System;
using System.Collections.Generic;
using System.Linq;
using GalveTix.Compliance.Database.API;
using GalveTix.Database.Xpo;
using Welrotec.Web.Data.ViewModels.CurrencyEditor;

namespace GalveTix.Compliance.Database.Impl.API
{
    public static partial class ComplianceDatabase
    {
        private static void RegisterCurrencies()
        {
            // The view of the currencies list: each currency by its title, the tenant's default marked.
            XpoSession.RegisterView(session =>
            {
                int? defaultCurrencyID = TenantSettingInt(session, c_CurrencySettingNameID);
                return session.Query<Currency>().AsEnumerable()
                    .Select(c => new CurrencyListModel
                    {
                        CurrencyID = c.CurrencyID,
                        CurrencyName = Currency.GetCurrencyTitle(c.CurrencyName, c.CurrencyResourceID),
                        IsActive = c.IsActive,
                        IsSystemDefault = c.CurrencyID == defaultCurrencyID
                    })
                    .ToList();
            });
            // The view of the rates of all snapshots, each with its currency and snapshot.
            XpoSession.RegisterView(session => RateRows(session)
                .Select(r => new CurrencyRateInfoListModel
                {
                    CurrencyName = Currency.GetCurrencyTitle(r.Currency.CurrencyName, r.Currency.CurrencyResourceID),
                    IsActive = r.Currency.IsActive,
                    RetirementDate = r.Currency.RetirementDate,
                    SnapshotID = r.Snapshot.CurrencyRateSnapshotID,
                    SnapshotName = r.Snapshot.SnapshotName,
                    SnapshotDate = r.Snapshot.SnapshotDate,
                    SnapshotResourceID = r.Snapshot.SnapshotResourceID,
                    SnapshotReferenceCurrencyID = r.Snapshot.SnapshotReferenceCurrencyID,
                    IsStandardRateSnapshot = r.Snapshot.IsStandardRateSnapshot
                })
                .ToList());
            // The view of the rates as a snapshot's edit page shows them.
            XpoSession.RegisterView(session => RateRows(session).Select(ToRateInfoModel).ToList());
            // The view dbo.CurrencyRateInfo: the rates of all snapshots, each with its currency's code and title and
            // its snapshot's reference currency.
            XpoSession.RegisterView(session => RateRows(session)
                .Select(r => new CurrencyRateInfo
                {
                    CurrencyRateID = r.Rate.CurrencyRateID,
                    CurrencyID = r.Rate.CurrencyID,
                    Rate = (decimal)r.Rate.Rate,
                    EffectiveDate = r.Rate.EffectiveDate,
                    SnapshotID = r.Rate.SnapshotID,
                    SnapshotReferenceCurrencyID = r.Snapshot.SnapshotReferenceCurrencyID,
                    CurrencyDisplayText = r.Currency.CurrencyCode + " - " + Currency.GetCurrencyTitle(r.Currency.CurrencyName, r.Currency.CurrencyResourceID)
                })
                .ToList());

            // dbo.CurrencyRateInfoGetDistinct and dbo.CurrencyRateInfoGetDistinctByIsActive: each currency once,
            // with its rate in the standard snapshot.
            XpoSession.RegisterProcedure("dbo.CurrencyRateInfoGetDistinct", (session, args) => DistinctRates(session, null));
            XpoSession.RegisterProcedure("dbo.CurrencyRateInfoGetDistinctByIsActive", (session, args) =>
                DistinctRates(session, string.Equals((string)args[0], "True", StringComparison.OrdinalIgnoreCase)));
            // dbo.GetCurrencyRateInfoByNearestSnapshotDate: the rates of the snapshot whose date is nearest the date.
            XpoSession.RegisterProcedure("dbo.GetCurrencyRateInfoByNearestSnapshotDate", (session, args) =>
            {
                var date = (DateTime)args[0];
                CurrencyRateSnapshot nearest = session.Query<CurrencyRateSnapshot>().AsEnumerable()
                    .OrderBy(s => Math.Abs((s.SnapshotDate - date).Ticks))
                    .FirstOrDefault();
                return RateRows(session)
                    .Where(r => nearest != null && r.Snapshot.CurrencyRateSnapshotID == nearest.CurrencyRateSnapshotID)
                    .Select(r => Columns(ToRateInfoModel(r)))
                    .ToList();
            });
            // dbo.CurrencyRateSnapshotGetBySnapshotDate: the snapshots of the day.
            XpoSession.RegisterProcedure("dbo.CurrencyRateSnapshotGetBySnapshotDate", (session, args) =>
            {
                var date = (DateTime)args[0];
                return session.Query<CurrencyRateSnapshot>().AsEnumerable()
                    .Where(s => s.SnapshotDate.Date == date.Date)
                    .Select(s => new Dictionary<string, object>
                    {
                        { "CurrencyRateSnapshotID", s.CurrencyRateSnapshotID },
                        { "SnapshotName", s.SnapshotName },
                        { "SnapshotDate", s.SnapshotDate }
                    })
                    .ToList();
            });
            // dbo.CurrencySwitchTenantDefault: makes the currency the tenant's default, and the reference of
            // every snapshot, its rates recomputed against it (its own rate becoming 1).
            XpoSession.RegisterProcedure("dbo.CurrencySwitchTenantDefault", (session, args) =>
            {
                int currencyID = Convert.ToInt32(args[0]);
                ComplianceTenantSetting setting = session.Query<ComplianceTenantSetting>().FirstOrDefault(s => s.SettingNameID == c_CurrencySettingNameID)
                    ?? new ComplianceTenantSetting { SettingNameID = c_CurrencySettingNameID };
                setting.SettingValue = currencyID.ToString();
                session.Save(setting);
                foreach (CurrencyRateSnapshot snapshot in session.Query<CurrencyRateSnapshot>().ToList())
                {
                    List<CurrencyRate> rates = session.Query<CurrencyRate>().Where(r => r.SnapshotID == snapshot.CurrencyRateSnapshotID).ToList();
                    CurrencyRate reference = rates.FirstOrDefault(r => r.CurrencyID == currencyID);
                    if (reference == null || reference.Rate == 0)
                    {
                        continue;
                    }
                    double referenceRate = reference.Rate;
                    foreach (CurrencyRate rate in rates)
                    {
                        rate.Rate = rate.Rate / referenceRate;
                        session.Save(rate);
                    }
                    snapshot.SnapshotReferenceCurrencyID = currencyID;
                    session.Save(snapshot);
                }
                return null;
            });
        }

        private sealed class RateRow
        {
            public CurrencyRate Rate { get; set; }

            public Currency Currency { get; set; }

            public CurrencyRateSnapshot Snapshot { get; set; }
        }

        /// <summary>
        /// The rates joined with their currencies and snapshots.
        /// </summary>
        private static IEnumerable<RateRow> RateRows(XpoSession session)
        {
            return (from r in session.Query<CurrencyRate>().AsEnumerable()
                    join c in session.Query<Currency>().AsEnumerable() on r.CurrencyID equals c.CurrencyID
                    join s in session.Query<CurrencyRateSnapshot>().AsEnumerable() on r.SnapshotID equals s.CurrencyRateSnapshotID
                    select new RateRow { Rate = r, Currency = c, Snapshot = s }).ToList();
        }

        private static CurrencyRateInfoModel ToRateInfoModel(RateRow r)
        {
            return new CurrencyRateInfoModel
            {
                CurrencyID = r.Currency.CurrencyID,
                CurrencyNameDisplay = Currency.GetCurrencyTitle(r.Currency.CurrencyName, r.Currency.CurrencyResourceID),
                IsActive = r.Currency.IsActive,
                Rate = r.Rate.Rate,
                SnapshotID = r.Snapshot.CurrencyRateSnapshotID,
                SnapshotReferenceCurrencyID = r.Snapshot.SnapshotReferenceCurrencyID,
                IsStandardRateSnapshot = r.Snapshot.IsStandardRateSnapshot
            };
        }

        private static IEnumerable<IDictionary<string, object>> DistinctRates(XpoSession session, bool? isActive)
        {
            return RateRows(session)
                .Where(r => r.Snapshot.IsStandardRateSnapshot && (isActive == null || r.Currency.IsActive == isActive))
                .GroupBy(r => r.Currency.CurrencyID)
                .Select(g => g.First())
                .Select(r => (IDictionary<string, object>)new Dictionary<string, object>
                {
                    { "CurrencyName", Currency.GetCurrencyTitle(r.Currency.CurrencyName, r.Currency.CurrencyResourceID) },
                    { "IsActive", r.Currency.IsActive },
                    { "RetirementDate", r.Currency.RetirementDate },
                    { "SnapshotID", r.Snapshot.CurrencyRateSnapshotID },
                    { "SnapshotName", r.Snapshot.SnapshotName },
                    { "SnapshotDate", r.Snapshot.SnapshotDate },
                    { "SnapshotResourceID", r.Snapshot.SnapshotResourceID },
                    { "SnapshotReferenceCurrencyID", r.Snapshot.SnapshotReferenceCurrencyID },
                    { "IsStandardRateSnapshot", r.Snapshot.IsStandardRateSnapshot }
                })
                .ToList();
        }

        /// <summary>
        /// The row's columns, by the names of its properties.
        /// </summary>
        private static IDictionary<string, object> Columns(object row)
        {
            return row.GetType().GetProperties().ToDictionary(p => p.Name, p => p.GetValue(row));
        }
    }
}
