/*
 * Carries the use rights a licence takes from its contract as plain properties, with no base type,
 * mapping or logic. Flags are bools and limits are nullable numbers, so a limit with no figure
 * stays null. The strings ending in ContractName sit beside the rights groups they share a word
 * with.
 */
using System;
namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The use rights that a licence inherits from its contract.
    /// </summary>
    public class LicenseContractProductUseRights
    {
        /// <summary>
        /// Unlike the other flags it is nullable, so it holds no value as well as true or false.
        /// </summary>
        public bool? AllowExternalRoamingUse { get; set; }

        public bool AllowIBMPVUSubCapacityFromNonILMT { get; set; }

        public bool AlwaysInstalled { get; set; }

        public string ConsumptionContractName { get; set; }

        public string DowngradeContractName { get; set; }

        /// <summary>
        /// Null where no end date is set.
        /// </summary>
        public DateTime? EndDate { get; set; }

        public bool LicenseDowngradeToEdition { get; set; }

        public bool LicenseDowngradeToVersion { get; set; }

        public bool LicenseMobilityApplies { get; set; }

        public bool LicenseUpgradeToVersion { get; set; }

        public bool LicenseUpgradeUntilContractExpiry { get; set; }

        public bool LimitNumberOfApplicationsEachLicensePointCovers { get; set; }

        public bool LimitNumberOfComputersUserLicenseCanBeInstalledOn { get; set; }

        /// <summary>
        /// Nothing here ties a Limit or Applies flag to its figure, so a flag can be true while its
        /// number is null, or the reverse; readers must check both.
        /// </summary>
        public bool LimitNumberOfVirtualInstalls { get; set; }

        public bool LimitVirtualInstallsIncludesHost { get; set; }

        /// <summary>
        /// The nullable counts below hold null where no figure is given; 0 is a figure, not an
        /// absence.
        /// </summary>
        public int? MinimumNumberOfLicensesPerVM { get; set; }

        public int? MinimumNumberOfProcessors { get; set; }

        public string MobilityContractName { get; set; }

        public string MultiUseContractName { get; set; }

        public int? NumberOfAllowedProcessorsPerHost { get; set; }

        public int? NumberOfAllowedVirtualInstalls { get; set; }

        public int? NumberOfApplicationInstallsAllowedPerLicensePoint { get; set; }

        public int? NumberOfComputersAllowedPerUserLicensePoint { get; set; }

        public int? NumberOfCoresPerSocket { get; set; }

        public int? NumberOfProcessorsPerOSE { get; set; }

        /// <summary>
        /// Read together with PVULimitApplies; neither is checked against the other here.
        /// </summary>
        public int? PVULimit { get; set; }

        public bool PVULimitApplies { get; set; }

        public string ProcessorContractName { get; set; }

        /// <summary>
        /// The device and user reassignment limits are kept apart, each with its own flag and
        /// nullable period.
        /// </summary>
        public bool ReassignmentTimeLimitAppliesDevice { get; set; }

        public bool ReassignmentTimeLimitAppliesUser { get; set; }

        public int? ReassignmentTimeLimitDevice { get; set; }

        public int? ReassignmentTimeLimitUser { get; set; }

        public bool SecondUsageAtHome { get; set; }

        public bool SecondUsageWorkLaptop { get; set; }

        public string SecondUseContractName { get; set; }

        public bool ThirdPartyAccessAllowed { get; set; }

        public int? TotalNumberOfCoresPerVMPerLicense { get; set; }

        public string UpgradeContractName { get; set; }

        public bool UseHostProcessorInformation { get; set; }

        /// <summary>
        /// Periods for device and user are separate nullable values; null means no period is set.
        /// </summary>
        public int? VirtualApplicationAccessMaximumUsagePeriodDevice { get; set; }

        public int? VirtualApplicationAccessMaximumUsagePeriodUser { get; set; }

        public string VirtualContractName { get; set; }
    }
}
