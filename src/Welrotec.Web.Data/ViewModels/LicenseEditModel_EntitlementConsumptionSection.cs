using System;

namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// Part of LicenseEditModel_Compliance: entitlement consumption section.
    /// </summary>
    public class LicenseEditModel_EntitlementConsumptionSection
    {
        public LicenseEditModel_ConsumptionByRegion ConsumptionByRegion { get; set; } = new LicenseEditModel_ConsumptionByRegion();

        public LicenseEditModel_ConsumptionBySources ConsumptionBySources { get; set; } = new LicenseEditModel_ConsumptionBySources();

        public DateTime? ReportingPeriodStartDate { get; set; }
    }
}
