/*
 * Gives the query of a drill-through chart as settable properties behind the read-only
 * IDrillThroughChartParams members.
 */
using Welrotec.Web.Core.Models;

namespace Welrotec.Web.Data.ViewModels
{
    public class DrillThroughSampleParams : IDrillThroughChartParams
    {
        public DateRange Period { get; set; }

        public string Path { get; set; }

        public int DataPointKey { get; set; }

        public int DisplayOption { get; set; }
    }
}
