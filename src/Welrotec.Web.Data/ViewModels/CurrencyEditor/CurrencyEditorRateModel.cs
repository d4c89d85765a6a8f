using GalveTix.Compliance.Database.API;

namespace Welrotec.Web.Data.ViewModels.CurrencyEditor
{
    /// <summary>
    /// A rate of a currency in the currency editor.
    /// </summary>
    public class CurrencyEditorRateModel
    {
        /// <summary>
        /// The rate as its snapshot holds it; the snapshot's reference currency is the default.
        /// </summary>
        public CurrencyEditorRateModel(CurrencyRateInfo info)
        {
            CurrencyRateID = info.CurrencyRateID;
            CurrencyID = info.CurrencyID;
            Rate = info.Rate;
            CurrencyDisplayName = info.CurrencyDisplayText;
            Default = info.CurrencyID == info.SnapshotReferenceCurrencyID;
        }

        public int CurrencyRateID { get; set; }

        public int CurrencyID { get; set; }

        public decimal Rate { get; set; }

        public string CurrencyDisplayName { get; set; }

        public bool Default { get; set; }
    }
}
