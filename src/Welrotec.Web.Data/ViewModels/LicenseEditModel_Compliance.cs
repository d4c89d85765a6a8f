namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// Part of LicenseEditModel: compliance.
    /// </summary>
    public class LicenseEditModel_Compliance
    {
        public LicenseEditModel_EntitlementConsumptionSection EntitlementConsumptionSection { get; set; } = new LicenseEditModel_EntitlementConsumptionSection();
    }
}
