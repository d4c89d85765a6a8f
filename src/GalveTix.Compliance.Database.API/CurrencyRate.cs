using System;
using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The exchange rate of a currency in a snapshot of rates (from a date on).
    /// </summary>
    public class CurrencyRate : DatabaseObject
    {
        [Key(true)]
        public int CurrencyRateID { get; set; }

        public int CurrencyID { get; set; }

        public double Rate { get; set; }

        public DateTime EffectiveDate { get; set; }

        public int SnapshotID { get; set; }

        public string UpdatedUser { get; set; }

        public DateTime UpdatedDate { get; set; }
    }
}
