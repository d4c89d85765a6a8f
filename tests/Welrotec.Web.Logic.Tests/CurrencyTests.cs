/*
 * Exercises the currency service: creating, editing and retiring currencies, rate snapshots,
 * switching the default currency, the value-range lookups behind currency drop-downs, and
 * converting amounts with CurrencyValue. Each test opens an "admin" request, adds uniquely named
 * currencies through NewCurrency and checks what the service lists afterwards. Several assertions
 * expect currency 1 to be the default, so the test that switches the default switches it back to 1
 * before it ends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using GalveTix.Compliance.Database.API;
using GalveTix.Compliance.Logic.Core.API;
using Welrotec.Web.Data.ViewModels;
using Welrotec.Web.Data.ViewModels.CurrencyEditor;
using Welrotec.Web.Logic.Example;
using Welrotec.Web.Logic.Services;
using Welrotec.Web.Logic.Services.Currencies;
using Xunit;

namespace Welrotec.Web.Logic.Tests
{
    public class CurrencyTests
    {
        [Fact]
        public void CurrenciesAreCreatedEditedAndRetiredUntilOneCurrencyIsLeft()
        {
            using (WebHost.BeginRequest("admin"))
            {
                ICurrencyService currencies = WebHost.Resolve<ILogic>().Currencies;
                int euroID = NewCurrency(currencies, "Currency Tests Euro", "EUR", 1.1);
                int poundID = NewCurrency(currencies, "Currency Tests Pound", "GBP", 1.3);

                IList<CurrencyListModel> active = currencies.GetCurrencies(true);
                // Currency 1 is expected first among active currencies and marked as the system
                // default.
                Assert.Equal(1, active.First().CurrencyID);
                Assert.True(active.First().IsSystemDefault);
                Assert.Contains(active, c => c.CurrencyID == poundID);
                // With the two new currencies active, the service is not in single-currency mode.
                Assert.False(currencies.IsSingleCurrencyMode());

                CurrencyEditModel euro = currencies.GetModelForEdit(euroID, true);
                Assert.Equal("EUR", euro.CurrencyCode);
                Assert.False(euro.IsDefault);
                Assert.Equal(new object[] { 0, 1 }, euro.Status.PossibleValues.Select(s => s.Key));
                // Clearing IsActive retires the currency: it leaves the active list and gains a
                // retirement date, while the rate info list still shows it with that date.
                euro.IsActive = false;
                currencies.SaveCurrency(euro);

                Assert.DoesNotContain(currencies.GetCurrencies(true), c => c.CurrencyID == euroID);
                Assert.NotNull(currencies.GetModelForEdit(euroID, true).RetirementDate);
                Assert.Contains(currencies.GetCurrencyRateInfoList(false), r => r.CurrencyName == "Currency Tests Euro" && r.RetirementDate != null);

                // Retiring every other active currency, including any added by other tests, leaves
                // only currency 1 active, which puts the service into single-currency mode.
                foreach (CurrencyListModel other in currencies.GetCurrencies(true).Where(c => c.CurrencyID != 1))
                {
                    CurrencyEditModel retired = currencies.GetModelForEdit(other.CurrencyID, true);
                    retired.IsActive = false;
                    currencies.SaveCurrency(retired);
                }
                Assert.True(currencies.IsSingleCurrencyMode());
                Assert.True(currencies.GetModelForEdit(1, true).IsSingleCurrency);
            }
        }

        [Fact]
        public void RateSnapshotsAreCreatedListedFoundByDateAndDeleted()
        {
            using (WebHost.BeginRequest("admin"))
            {
                ICurrencyService currencies = WebHost.Resolve<ILogic>().Currencies;
                int yenID = NewCurrency(currencies, "Currency Tests Yen", "JPY", 0.007);
                var date = new DateTime(2026, 3, 31);

                // A null ID gives a new snapshot model filled with the current rates.
                CurrencyRateSnapshotEditModel snapshot = currencies.GetCurrencySnapshotModelForEdit(null);
                snapshot.SnapshotName = "Currency Tests March";
                snapshot.SnapshotDate = date;
                // Copying the rates into a list pins the elements, so the rate set next is held by
                // the list the save reads, whatever kind of sequence the model returned.
                snapshot.CurrencyRates = snapshot.CurrencyRates.ToList();
                snapshot.CurrencyRates.Single(r => r.CurrencyID == yenID).Rate = 0.0065;
                currencies.SaveCurrencySnapshotModel(snapshot);

                CurrencyRateSnapshot saved = currencies.GetAllCurrencySnapshots().Single(s => s.SnapshotName == "Currency Tests March");
                Assert.True(currencies.SnapshotDateExists(date, null));
                // Excluding the snapshot's own ID makes its date count as free, as when that
                // snapshot itself is saved again.
                Assert.False(currencies.SnapshotDateExists(date, saved.CurrencyRateSnapshotID));
                // Two days after the snapshot date, the nearest snapshot is still this one, so the
                // yen rate is its 0.0065.
                Assert.Equal(0.0065, currencies.GetCurrencyRateInfoByNearestSnapshotDate(date.AddDays(2)).Single(r => r.CurrencyID == yenID).Rate);
                // The snapshot kept its own rate, and the current yen rate used for new snapshots
                // stays 0.007.
                Assert.Equal(0.007, currencies.GetCurrencySnapshotModelForEdit(null).CurrencyRates.Single(r => r.CurrencyID == yenID).Rate);

                CurrencyRateSnapshotListModel listed = currencies.GetCurrencyRateSnapshotList().Single(s => s.SnapshotID == saved.CurrencyRateSnapshotID);
                Assert.Equal("US Dollar", listed.ReferenceCurrency);
                Assert.False(listed.IsInUse);
                Assert.Contains(listed.CurrencyRates, r => r.CurrencyName == "Currency Tests Yen");
                // Besides saved snapshots, the list holds a standard-rate snapshot.
                Assert.Contains(currencies.GetCurrencyRateSnapshotList(), s => s.IsStandardRateSnapshot);
                Assert.Equal("Currency Tests March", currencies.GetCurrencySnapshotModelForEdit(saved.CurrencyRateSnapshotID).SnapshotName);

                currencies.DeleteCurrencyRateSnapshot(saved.CurrencyRateSnapshotID);
                Assert.DoesNotContain(currencies.GetAllCurrencySnapshots(), s => s.SnapshotName == "Currency Tests March");
            }
        }

        [Fact]
        public void SwitchingTheDefaultCurrencyMakesItTheReferenceOfTheRates()
        {
            using (WebHost.BeginRequest("admin"))
            {
                ICurrencyService currencies = WebHost.Resolve<ILogic>().Currencies;
                // A currency whose rate is the new default's (1 once the default is switched) is not the default.
                NewCurrency(currencies, "Currency Tests Koruna", "CZK", 0.1);
                int kroneID = NewCurrency(currencies, "Currency Tests Krone", "SEK", 0.1);
                int randID = NewCurrency(currencies, "Currency Tests Rand", "ZAR", 0.05);

                currencies.SwitchDefaultCurrency(kroneID);
                Assert.True(currencies.GetModelForEdit(kroneID, true).IsDefault);
                // The new default heads the active list.
                Assert.Equal(kroneID, currencies.GetCurrencies(true).First().CurrencyID);
                CurrencyEditorModel editor = currencies.GetCurrencyEditorModel(null, 1);
                Assert.Equal(kroneID, editor.SnapshotRates.Single(r => r.Default).CurrencyID);
                // The krone's rate is 0.1 and the rand's is 0.05, so once the krone is the
                // default, the rand's rate against it is 0.05 / 0.1 = 0.5, checked after rounding
                // to six places.
                Assert.Equal(0.5m, Math.Round(editor.SnapshotRates.Single(r => r.CurrencyID == randID).Rate, 6));
                var rands = new CurrencyValue(10m, editor.SnapshotRates.Single(r => r.CurrencyID == randID).CurrencyRateID);
                // The value takes rate info for every rate in the editor's snapshot, which
                // includes the krone rate that its conversion needs.
                rands.TrySetCurrencyRates(WebHost.Resolve<IComplianceDatabaseLayer>().Procedures.CurrencyRateInfoGetMany(editor.SnapshotRates.Select(r => r.CurrencyRateID).ToArray(), true, true));
                // Converting rands to the default currency gives a value under the krone's rate
                // ID.
                Assert.Equal(editor.SnapshotRates.Single(r => r.CurrencyID == kroneID).CurrencyRateID, rands.ToDefaultCurrency().CurrencyRateID);

                // Switching back to currency 1 restores the default that the other tests expect.
                currencies.SwitchDefaultCurrency(1);
                Assert.True(currencies.GetModelForEdit(1, true).IsDefault);
                Assert.Equal(1, currencies.GetCurrencyEditorModel(null, 1).SnapshotRates.Single(r => r.Default).CurrencyID);
            }
        }

        [Fact]
        public void TheCurrencyDropDownsListCurrenciesRatesAndSnapshots()
        {
            using (WebHost.BeginRequest("admin"))
            {
                ICurrencyService currencies = WebHost.Resolve<ILogic>().Currencies;
                int francID = NewCurrency(currencies, "Currency Tests Franc", "CHF", 1.05);
                int dinarID = NewCurrency(currencies, "Currency Tests Dinar", "RSD", 0.009);
                CurrencyEditModel dinar = currencies.GetModelForEdit(dinarID, true);
                dinar.IsActive = false;
                currencies.SaveCurrency(dinar);

                // For a new currency, the lookup is expected to offer the retired Dinar but not
                // the active Franc; for the Franc's own edit, it also offers the Franc.
                Assert.Contains(CurrenciesFor(currencies.GetModelForEdit(null, false)), c => c.Value == "Currency Tests Dinar");
                Assert.DoesNotContain(CurrenciesFor(currencies.GetModelForEdit(null, false)), c => c.Value == "Currency Tests Franc");
                Assert.Contains(CurrenciesFor(currencies.GetModelForEdit(francID, true)), c => c.Value == "Currency Tests Franc");

                var rates = WebHost.Resolve<ActiveCurrenciesForRateValueRangeLookupStrategy>().Lookup();
                // Rate lookup entries read as code, a dash and then the name.
                Assert.Contains(rates, r => r.Value == "CHF - Currency Tests Franc");
                Assert.Contains(rates, r => r.Value == "USD - US Dollar");
                int francRateID = currencies.GetCurrencyEditorModel(null, 1).SnapshotRates.Single(r => r.CurrencyID == francID).CurrencyRateID;
                // Asking the editor model for a rate ID returns that same rate as the selected
                // CurrencyRate.
                Assert.Equal(francRateID, currencies.GetCurrencyEditorModel(francRateID, null).CurrencyRate.Key);

                Assert.Contains(WebHost.Resolve<CurrencySnapshotsValueRangeLookupStrategy>().Lookup(), s => (int)s.Key == 1);
                // The disabled-currencies list for the Franc's own edit includes the Franc.
                Assert.Contains(currencies.GetDisabledCurrencies(francID, true).PossibleValues, c => c.Value == "Currency Tests Franc");
            }
        }

        [Fact]
        public void ARateConvertsAmountsBetweenCurrencies()
        {
            using (WebHost.BeginRequest("admin"))
            {
                ICurrencyService currencies = WebHost.Resolve<ILogic>().Currencies;
                int pesoID = NewCurrency(currencies, "Currency Tests Peso", "MXN", 0.05);
                NewCurrency(currencies, "Currency Tests Real", "BRL", 0.2);
                CurrencyEditorModel editor = currencies.GetCurrencyEditorModel(null, 1);
                int pesoRateID = editor.SnapshotRates.Single(r => r.CurrencyID == pesoID).CurrencyRateID;
                int dollarRateID = editor.SnapshotRates.Single(r => r.Default).CurrencyRateID;
                var rates = WebHost.Resolve<IComplianceDatabaseLayer>().Procedures.CurrencyRateInfoGetMany(new[] { pesoRateID, dollarRateID }, true, true);

                var pesos = new CurrencyValue(200m, pesoRateID);
                pesos.TrySetCurrencyRates(rates);
                // At rate 0.05, 200 pesos convert to 200 × 0.05 = 10 in the default currency.
                Assert.Equal(10m, pesos.ToDefaultCurrency().Value);

                var dollars = new CurrencyValue(5m, dollarRateID);
                dollars.TrySetCurrencyRates(rates);
                // Adding pesos to dollars converts them first: 5 + 10 = 15.
                dollars.Add(pesos);
                Assert.Equal(15m, dollars.Value);
            }
        }

        /// <summary>
        /// Builds the MVC metadata a view would hand to the currencies lookup, stores view data for
        /// the model under the Model_ViewData key, and returns the key and display pairs the lookup
        /// yields.
        /// </summary>
        private static IList<KeyValuePair<object, string>> CurrenciesFor(CurrencyEditModel model)
        {
            ModelMetadata metadata = ModelMetadataProviders.Current.GetMetadataForType(() => model, typeof(CurrencyEditModel));
            metadata.AdditionalValues["Model_ViewData"] = new ViewDataDictionary(model);
            return WebHost.Resolve<CurrenciesValueRangeLookupStrategy>().Lookup(metadata);
        }

        /// <summary>
        /// Saves a new active currency with the given name, code and rate, then finds its ID by
        /// name among the active currencies. Single throws unless exactly one active currency has
        /// that name, so names must be unique among active currencies.
        /// </summary>
        private static int NewCurrency(ICurrencyService currencies, string name, string code, double rate)
        {
            CurrencyEditModel currency = currencies.GetModelForEdit(null, false);
            currency.CurrencyName = name;
            currency.CurrencyCode = code;
            currency.IsActive = true;
            currency.Rate = rate;
            currencies.SaveCurrency(currency);
            return currencies.GetCurrencies(true).Single(c => c.CurrencyName == name).CurrencyID;
        }
    }
}
