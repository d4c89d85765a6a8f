using System.Collections.Generic;

namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// The state of a drill-through chart: the ranges of its data points, the path drilled and the display options.
    /// </summary>
    public class DrillThroughChartState
    {
        public IEnumerable<KeyValuePair<int, object>> Points { get; set; }

        public IEnumerable<DrillThroughBreadcrumb> Path { get; set; }

        public string[] DisplayOptions { get; set; }

        public int SelectedOptionIndex { get; set; }
    }
}
