namespace GalveTix.Compliance.Logic.Core.API
{
    /// <summary>
    /// An amount of money with the currency rate in which it is given.
    /// </summary>
    public class CurrencyValue
    {
        public CurrencyValue()
        {
        }

        public CurrencyValue(decimal? value, int? currencyRateID)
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
        /// Takes the amount in the default currency (no currency rate of its own).
        /// </summary>
        public void SetValueFromDefaultCurrency(decimal? value)
        {
            Value = value;
            CurrencyRateID = null;
        }
    }
}
