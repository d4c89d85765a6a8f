using System;

namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// One row of a consumption breakdown: a region or a source and its consumption.
    /// </summary>
    public class ConsumptionBreakdownValueRow
    {
        public int ConsumptionValue { get; set; }

        public DateTime? DateValue { get; set; }

        public bool HasAlert { get; set; }

        public ConsumptionBreakdownOperation Operation { get; set; }

        public string Text { get; set; }
    }
}
