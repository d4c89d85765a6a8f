/*
 * Names one chart series and holds its points as SeriesChartModel items.
 */
using System.Collections.Generic;

namespace Welrotec.Web.Data.ViewModels
{
    public class MultipleSeriesChartModel
    {
        public IEnumerable<SeriesChartModel> SeriesData { get; set; }

        public string SeriesName { get; set; }
    }
}
