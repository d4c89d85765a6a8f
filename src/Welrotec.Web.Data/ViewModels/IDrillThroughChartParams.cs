using Welrotec.Web.Core.Models;

namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// The query of a drill-through chart: the period shown, the data point drilled into and the path taken to it.
    /// </summary>
    public interface IDrillThroughChartParams
    {
        DateRange Period { get; }

        string Path { get; }

        int DataPointKey { get; }

        int DisplayOption { get; }
    }
}
