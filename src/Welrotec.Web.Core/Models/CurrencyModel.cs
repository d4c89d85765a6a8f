using System;
using GalveTix.Compliance.Logic.Core.API;

namespace Welrotec.Web.Core.Models
{
    /// <summary>
    /// An amount of money in a currency, as an edit model shows and takes it.
    /// </summary>
    public class CurrencyModel
    {
        public CurrencyModel()
        {
        }

        public CurrencyModel(decimal? value, int? rateID)
        {
            Value = value;
            RateID = rateID;
        }

        /// <summary>
        /// The amount, or null where none is given.
        /// </summary>
        public decimal? Value { get; set; }

        /// <summary>
        /// The currency rate of the amount, or null where none is given.
        /// </summary>
        public int? RateID { get; set; }

        /// <summary>
        /// Takes the amount and the currency rate of the core logic's value.
        /// </summary>
        public void FromCurrencyValue(CurrencyValue value)
        {
            Value = value == null ? null : value.Value;
            RateID = value == null ? null : value.CurrencyRateID;
        }

        /// <summary>
        /// Writes the amount into the core logic's value, in the model's currency rate, or in the default rate where
        /// an amount is given without a rate; no amount leaves no rate.
        /// </summary>
        public void SetCurrencyValue(CurrencyValue target, Func<int> defaultRate)
        {
            Ensure.ArgumentNotNull("target", target);
            target.Value = Value;
            target.CurrencyRateID = !Value.HasValue ? null : RateID ?? (defaultRate == null ? (int?)null : defaultRate());
        }

        /// <summary>
        /// Gives an amount without a currency rate the default rate.
        /// </summary>
        public void SetRateIDWithDefault(Func<int> defaultRate)
        {
            if (Value.HasValue && !RateID.HasValue && defaultRate != null)
            {
                RateID = defaultRate();
            }
        }

        /// <summary>
        /// Copies an amount and its currency rate to a row: an amount without a rate takes the default rate, and no
        /// amount leaves no rate.
        /// </summary>
        public static void TransferCurrencyValues(Func<decimal?> getAmount, Func<int?> getRate, Action<decimal?> setAmount, Action<int?> setRate, Func<int> getDefaultRate)
        {
            decimal? amount = getAmount();
            setAmount(amount);
            setRate(!amount.HasValue ? null : getRate() ?? (getDefaultRate == null ? (int?)null : getDefaultRate()));
        }

        /// <summary>
        /// The currency rate of the amount: the model's, or the default rate where an amount is given without one;
        /// none where there is no amount.
        /// </summary>
        public int? GetRateID(Func<int> defaultRate)
        {
            return !Value.HasValue ? null : RateID ?? (defaultRate == null ? (int?)null : defaultRate());
        }
    }
}
