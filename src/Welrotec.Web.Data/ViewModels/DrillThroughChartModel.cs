using System.Collections.Generic;

namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// A drill-through chart: its series and its state (data point ranges, path drilled, display options).
    /// </summary>
    public class DrillThroughChartModel
    {
        public IEnumerable<MultipleSeriesChartModel> Series { get; set; }

        public DrillThroughChartState State { get; set; }
    }
}
