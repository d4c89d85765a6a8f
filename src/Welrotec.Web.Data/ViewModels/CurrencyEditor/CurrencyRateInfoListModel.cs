using System;

namespace Welrotec.Web.Data.ViewModels.CurrencyEditor
{
    /// <summary>
    /// A currency's rate in a snapshot, as the rates list shows it.
    /// </summary>
    public class CurrencyRateInfoListModel
    {
        public string CurrencyName { get; set; }

        public bool IsActive { get; set; }

        public DateTime? RetirementDate { get; set; }

        public int SnapshotID { get; set; }

        public string SnapshotName { get; set; }

        public DateTime SnapshotDate { get; set; }

        public string SnapshotResourceID { get; set; }

        public int SnapshotReferenceCurrencyID { get; set; }

        public bool IsStandardRateSnapshot { get; set; }
    }
}
