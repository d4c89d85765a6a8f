using System.Collections.Generic;
using System.Linq;
using GalveTix.Compliance.Database.API;

namespace GalveTix.Compliance.Logic.Core.API
{
    /// <summary>
    /// An amount of money with the currency rate in which it is given, and the currency rates known for converting it.
    /// A rate gives the value of one unit of its currency in the default currency.
    /// </summary>
    public class CurrencyValue
    {
        public CurrencyValue()
        {
            Rates = new CurrencyRateInfoCollection();
        }

        public CurrencyValue(decimal? value, int? currencyRateID)
            : this()
        {
            Value = value;
            CurrencyRateID = currencyRateID;
        }

        /// <summary>
        /// The amount, or null where none is given.
        /// </summary>
        public decimal? Value { get; set; }

        /// <summary>
        /// The currency rate of the amount, or null where none is given.
        /// </summary>
        public int? CurrencyRateID { get; set; }

        /// <summary>
        /// The currency rate of the amount, as the product's core logic also names it.
        /// </summary>
        public int? CurrentRateID
        {
            get { return CurrencyRateID; }
        }

        /// <summary>
        /// The currency rates known for converting the amount.
        /// </summary>
        public CurrencyRateInfoCollection Rates { get; private set; }

        /// <summary>
        /// Adds the rates that are not known yet.
        /// </summary>
        public void TrySetCurrencyRates(IEnumerable<CurrencyRateInfo> rates)
        {
            foreach (CurrencyRateInfo rate in (rates ?? Enumerable.Empty<CurrencyRateInfo>()).Where(r => Rates.LookupByID(r.CurrencyRateID) == null))
            {
                Rates.Add(rate);
            }
        }

        /// <summary>
        /// Adds the other amount, converted into this amount's currency; an amount without a rate takes the other's.
        /// No amount adds nothing.
        /// </summary>
        public void Add(CurrencyValue other)
        {
            if (other == null || other.Value == null)
            {
                return;
            }
            TrySetCurrencyRates(other.Rates);
            if (CurrencyRateID == null)
            {
                CurrencyRateID = other.CurrencyRateID;
            }
            Value = Value.GetValueOrDefault() + other.Value.Value * RateOf(other.CurrencyRateID) / RateOf(CurrencyRateID);
        }

        /// <summary>
        /// The amount in the default currency: in the known rate of the default currency (its snapshot's reference), where one is known.
        /// </summary>
        public CurrencyValue ToDefaultCurrency()
        {
            CurrencyRateInfo defaultRate = Rates.FirstOrDefault(r => r.CurrencyID == r.SnapshotReferenceCurrencyID);
            var result = new CurrencyValue(Value == null ? (decimal?)null : Value.Value * RateOf(CurrencyRateID), defaultRate == null ? CurrencyRateID : defaultRate.CurrencyRateID);
            result.TrySetCurrencyRates(Rates);
            return result;
        }

        private decimal RateOf(int? currencyRateID)
        {
            CurrencyRateInfo rate = currencyRateID == null ? null : Rates.LookupByID(currencyRateID.Value);
            return rate == null || rate.Rate == 0m ? 1m : rate.Rate;
        }

        /// <summary>
        /// Takes the amount in the default currency (no currency rate of its own).
        /// </summary>
        public void SetValueFromDefaultCurrency(decimal? value)
        {
            Value = value;
            CurrencyRateID = null;
        }
    }
}
