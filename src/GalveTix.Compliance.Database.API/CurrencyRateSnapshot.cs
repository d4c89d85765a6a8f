using System;
using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A snapshot of the currencies' exchange rates on a date, against a reference currency; one of them
    /// is the standard rates.
    /// </summary>
    public class CurrencyRateSnapshot : DatabaseObject
    {
        [Key(true)]
        public int CurrencyRateSnapshotID { get; set; }

        public string SnapshotName { get; set; }

        public string SnapshotResourceID { get; set; }

        public DateTime SnapshotDate { get; set; }

        public int SnapshotReferenceCurrencyID { get; set; }

        public bool IsStandardRateSnapshot { get; set; }

        public string UpdatedUser { get; set; }

        public DateTime UpdatedDate { get; set; }

        /// <summary>
        /// The name with the date of the snapshot, as the drop-downs show it.
        /// </summary>
        public string FullSnapshotName
        {
            get { return string.Format("{0} ({1:d})", SnapshotName, SnapshotDate); }
        }
    }
}
