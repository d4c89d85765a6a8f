using System;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The exchange rate of a currency from a date on.
    /// </summary>
    public class CurrencyRateInfo
    {
        public int CurrencyRateID { get; set; }

        public int CurrencyID { get; set; }

        public decimal Rate { get; set; }

        public DateTime EffectiveDate { get; set; }

        public int SnapshotID { get; set; }

        /// <summary>
        /// The reference currency of the rate's snapshot, the default currency, whose rate is 1.
        /// </summary>
        public int SnapshotReferenceCurrencyID { get; set; }

        /// <summary>
        /// The currency as the rate pickers show it: its code and title.
        /// </summary>
        public string CurrencyDisplayText { get; set; }
    }
}
