using System.Collections.Generic;

namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// A column heading of a consumption breakdown.
    /// </summary>
    public class ConsumptionBreakdownHeading
    {
        public string Text { get; set; }

        public List<ConsumptionBreakdownValueRow> RowValues { get; set; } = new List<ConsumptionBreakdownValueRow>();
    }
}
