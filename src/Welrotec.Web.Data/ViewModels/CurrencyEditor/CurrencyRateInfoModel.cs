namespace Welrotec.Web.Data.ViewModels.CurrencyEditor
{
    /// <summary>
    /// A currency's rate in a snapshot, as the snapshot's edit page shows it.
    /// </summary>
    public class CurrencyRateInfoModel
    {
        public int CurrencyID { get; set; }

        public string CurrencyNameDisplay { get; set; }

        public bool IsActive { get; set; }

        public double Rate { get; set; }

        public int SnapshotID { get; set; }

        public int SnapshotReferenceCurrencyID { get; set; }

        public bool IsStandardRateSnapshot { get; set; }
    }
}
