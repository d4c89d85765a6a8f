using System;

namespace Welrotec.Web.Data.ViewModels.Licenses.PVU
{
    /// <summary>
    /// PVU consumption of a licence in one region, with the date of its peak.
    /// </summary>
    public class PvuConsumptionWithPeakDate : PvuConsumptionByRegionModel
    {
        public DateTime? PeakDate { get; set; }
    }
}
