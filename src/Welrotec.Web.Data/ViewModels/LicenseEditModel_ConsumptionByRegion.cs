namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// Part of LicenseEditModel_EntitlementConsumptionSection: consumption by region.
    /// </summary>
    public class LicenseEditModel_ConsumptionByRegion
    {
        public ConsumptionBreakdown Current { get; set; }

        public ConsumptionBreakdown Peaks { get; set; }
    }
}
