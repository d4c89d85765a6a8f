namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// Part of LicenseEditModel_EntitlementConsumptionSection: consumption by sources.
    /// </summary>
    public class LicenseEditModel_ConsumptionBySources
    {
        public ConsumptionBreakdown Peaks { get; set; }
    }
}
