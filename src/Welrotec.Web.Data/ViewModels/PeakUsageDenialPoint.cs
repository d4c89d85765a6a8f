using System;

namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// One interval of a peak usage and denial chart: the highest usage in it, the licences available and the
    /// denials.
    /// </summary>
    public class PeakUsageDenialPoint
    {
        public string Name { get; set; }

        public DateTime Date { get; set; }

        public int PeakUsage { get; set; }

        public int Availability { get; set; }

        public int Denial { get; set; }

        public bool IsLastLevel { get; set; }
    }
}
