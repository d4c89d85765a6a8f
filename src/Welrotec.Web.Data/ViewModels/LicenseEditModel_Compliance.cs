using System;

namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// The compliance of the licence, as its edit page shows it.
    /// </summary>
    public class LicenseEditModel_Compliance
    {
        public LicenseEditModel_EntitlementConsumptionSection EntitlementConsumptionSection { get; set; } = new LicenseEditModel_EntitlementConsumptionSection();

        public LicenseEditModel_ComplianceSection ComplianceSection { get; set; } = new LicenseEditModel_ComplianceSection();

        public DateTime? ConsumedDate { get; set; }

        public LicenseEditModel_ConsumptionDetailSection ConsumptionDetailSection { get; set; } = new LicenseEditModel_ConsumptionDetailSection();
    }
}
