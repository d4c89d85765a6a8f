using System.Collections.Generic;

namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// A feature's peak usage, availability and denials over a period, one point per interval.
    /// </summary>
    public class PeakUsageDenialChartModel
    {
        public string Feature { get; set; }

        public List<PeakUsageDenialPoint> Points { get; set; }

        public int SelectedOption { get; set; }

        public string[] DisplayOptions { get; set; }
    }
}
