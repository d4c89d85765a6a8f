using System;
using System.Collections.Generic;

namespace Welrotec.Web.Data.ViewModels.CurrencyEditor
{
    /// <summary>
    /// A snapshot of exchange rates in the snapshots list, with its rates.
    /// </summary>
    public class CurrencyRateSnapshotListModel
    {
        public int SnapshotID { get; set; }

        public string SnapshotName { get; set; }

        public DateTime SnapshotDate { get; set; }

        public string SnapshotResourceID { get; set; }

        public bool IsStandardRateSnapshot { get; set; }

        /// <summary>
        /// The title of the snapshot's reference currency.
        /// </summary>
        public string ReferenceCurrency { get; set; }

        /// <summary>
        /// Whether a price holds one of its rates.
        /// </summary>
        public bool IsInUse { get; set; }

        public List<CurrencyRateInfoListModel> CurrencyRates { get; set; }
    }
}
