/*
 * Reached through LicenseEditModel_Compliance's EntitlementConsumptionSection and holds the
 * licence's entitlement figures beside two consumption breakdowns, one by region and one by
 * inventory source. Both breakdown holders are created with the model, and
 * ShouldRenderConsumptionByRegion and ShouldRenderConsumptionBySources sit beside them as separate
 * flags.
 */
using System;

namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// The licence's entitlements and their consumption.
    /// </summary>
    public class LicenseEditModel_EntitlementConsumptionSection
    {
        /// <summary>
        /// Created empty, so its Current and Peaks can be set without first creating the holder.
        /// </summary>
        public LicenseEditModel_ConsumptionByRegion ConsumptionByRegion { get; set; } = new LicenseEditModel_ConsumptionByRegion();

        public LicenseEditModel_ConsumptionBySources ConsumptionBySources { get; set; } = new LicenseEditModel_ConsumptionBySources();

        public DateTime? ReportingPeriodStartDate { get; set; }

        public int AdjustedConsumption { get; set; }

        /// <summary>
        /// Available, GroupAssignments and TotalPurchased are nullable, so a missing figure stays
        /// distinct from zero.
        /// </summary>
        public int? Available { get; set; }

        public int ExtraEntitlements { get; set; }

        public int? GroupAssignments { get; set; }

        public bool IsUnscopedUser { get; set; }

        public int PurchasedFromPO { get; set; }

        public bool ShouldRenderConsumptionByRegion { get; set; }

        public bool ShouldRenderConsumptionBySources { get; set; }

        public bool ShouldShowGroupAssignment { get; set; }

        public string SubjectToTrueUp { get; set; }

        public int? TotalPurchased { get; set; }

        public int UnlimitedConsumption { get; set; }
    }
}
