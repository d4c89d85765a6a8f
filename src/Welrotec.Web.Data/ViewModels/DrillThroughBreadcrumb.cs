using System;

namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// One step of the path drilled through a chart.
    /// </summary>
    public class DrillThroughBreadcrumb
    {
        public int Key { get; set; }

        public DateTime From { get; set; }

        public DateTime To { get; set; }

        public string Label { get; set; }
    }
}
