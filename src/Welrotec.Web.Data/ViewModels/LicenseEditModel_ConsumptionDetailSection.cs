/*
 * Reached through LicenseEditModel_Compliance's ConsumptionDetailSection, which is created with
 * that model, and holds plain counts, flags and text with no logic between them.
 */
namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// The details of the licence's consumption: allocated, used, maintained.
    /// </summary>
    public class LicenseEditModel_ConsumptionDetailSection
    {
        public bool AllowMaintenanceToExpire { get; set; }

        public int CalculatedConsumption { get; set; }

        public int GroupAssigned { get; set; }

        public int MaintenancePurchased { get; set; }

        public string NUPMinimum { get; set; }

        /// <summary>
        /// NumberAllocated and PeakConsumption are the only nullable counts here, so an absent
        /// figure stays distinct from zero.
        /// </summary>
        public int? NumberAllocated { get; set; }

        public bool OverrideConsumption { get; set; }

        public string PURSavings { get; set; }

        public int? PeakConsumption { get; set; }

        public int RawConsumption { get; set; }

        public string RawInstallation { get; set; }

        public int RawUserCount { get; set; }

        public int Used { get; set; }
    }
}
