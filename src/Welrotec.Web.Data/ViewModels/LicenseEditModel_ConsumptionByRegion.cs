namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// The licence's current and peak PVU consumption by region.
    /// </summary>
    public class LicenseEditModel_ConsumptionByRegion
    {
        public ConsumptionBreakdown Current { get; set; }

        public ConsumptionBreakdown Peaks { get; set; }
    }
}
