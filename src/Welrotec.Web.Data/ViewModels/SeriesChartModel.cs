using System;

namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// One data point of a chart series.
    /// </summary>
    public class SeriesChartModel
    {
        public int DataPointKey { get; set; }

        public string DataPointName { get; set; }

        public double DataPointValue { get; set; }

        public DateTime DataPointDate { get; set; }

        public bool IsLastLevel { get; set; }
    }
}
