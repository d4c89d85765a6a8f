using System.Collections.Generic;
using Welrotec.Web.Core.Models;

namespace Welrotec.Web.Data.ViewModels.CurrencyEditor
{
    /// <summary>
    /// The currency editor: the rates of one snapshot, and the rate picked.
    /// </summary>
    public class CurrencyEditorModel
    {
        public int SnapshotID { get; set; }

        public StringWithKey<int> CurrencyRate { get; set; }

        public List<CurrencyEditorRateModel> SnapshotRates { get; set; }
    }
}
