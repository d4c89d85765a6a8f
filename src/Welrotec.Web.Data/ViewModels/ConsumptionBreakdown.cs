using System.Collections.Generic;

namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// A table of a licence's consumption broken down by region or source.
    /// </summary>
    public class ConsumptionBreakdown
    {
        public string AggregationText { get; set; }

        public string HeadingText { get; set; }

        public List<ConsumptionBreakdownHeading> Headings { get; set; } = new List<ConsumptionBreakdownHeading>();

        public bool InitialExpandedState { get; set; }

        public bool SupportsCollapsible { get; set; }

        public int TotalConsumptionValue { get; set; }
    }
}
