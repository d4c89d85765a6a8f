using System;
using System.Collections.Generic;
using Welrotec.Web.Core.Models;

namespace Welrotec.Web.Data.ViewModels.CurrencyEditor
{
    /// <summary>
    /// A snapshot of exchange rates as its edit page shows it.
    /// </summary>
    public class CurrencyRateSnapshotEditModel
    {
        public int CurrencyRateSnapshotID { get; set; }

        public string SnapshotName { get; set; }

        public string SnapshotResourceID { get; set; }

        public DateTime? SnapshotDate { get; set; }

        public int SnapshotReferenceCurrencyID { get; set; }

        public bool IsStandardRateSnapshot { get; set; }

        public IEnumerable<CurrencyRateInfoModel> CurrencyRates { get; set; }

        /// <summary>
        /// The reference currency's drop-down.
        /// </summary>
        public StringWithKey<int> CurrencyList { get; set; }
    }
}
