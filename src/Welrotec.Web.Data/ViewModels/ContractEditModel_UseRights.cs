/*
 * Holds a contract's use rights as plain settable values with no logic of their own, so any rule
 * linking them lies with the code that fills or reads the model. Most settings come right after
 * the Is...Granted flag of their right, such as upgrade, downgrade, second use, multiple use,
 * virtual machines, processor limits, consumption and mobility.
 */
namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// The use rights that a contract grants to the licences that inherit them, as its edit page shows them.
    /// </summary>
    public class ContractEditModel_UseRights
    {
        public bool IsUpgradeRightsGranted { get; set; }

        public bool UpgradeToLatestVersion { get; set; }

        public bool UpgradeUntilExpiry { get; set; }

        public bool IsDowngradeRightsGranted { get; set; }

        public bool DowngradeToAnyEdition { get; set; }

        public bool DowngradeToAnyVersion { get; set; }

        public bool IsRightOfSecondUseGranted { get; set; }

        public int RightOfSecondUse { get; set; }

        public bool IsRightOfMultipleUseGranted { get; set; }

        /// <summary>
        /// Multiple use has a device pair, this and MaximumInstallationsForDevice, and a separate
        /// user pair below it.
        /// </summary>
        public int RightOfMultipleUseForDevice { get; set; }

        public int MaximumInstallationsForDevice { get; set; }

        public int RightOfMultipleUseForUser { get; set; }

        public int MaximumInstallationsForUser { get; set; }

        public bool IsRightOnVirtualMachinesAndHostsGranted { get; set; }

        public int RightsOnVirtualMachinesAndHosts { get; set; }

        public int MaximumVmPerLicense { get; set; }

        public bool LimitNumberOfVirtualInstalls { get; set; }

        /// <summary>
        /// This is the only nullable number here. The other int settings default to 0, but this one
        /// can hold no value at all.
        /// </summary>
        public int? VmPerLicense { get; set; }

        public bool CountIncludeInstallationOnHostOs { get; set; }

        public bool AllowIBMPVUSubCapacityFromNonILMT { get; set; }

        public int MinimumCoreLicensePerVm { get; set; }

        public bool IsRightOnProcessorLimitsGranted { get; set; }

        public bool ConsumeOneLicenseForEveryProcessor { get; set; }

        public int NumberOfProcessors { get; set; }

        public int MinimumProcessors { get; set; }

        /// <summary>
        /// Both keys are plain ints, so a model built without setting them carries 0 for each.
        /// </summary>
        public int ContractUseRightID { get; set; }

        public int ContractUseRightIBMID { get; set; }

        public bool IsLicenseConsumptionRulesGranted { get; set; }

        public bool AlwaysInstalled_ComputerOrUser { get; set; }

        public int IncludeUsersWith { get; set; }

        /// <summary>
        /// IncludeUsersWith and ReportedUsagePeriod have counterparts with the ForUser suffix just
        /// below, and the two pairs are set separately.
        /// </summary>
        public int ReportedUsagePeriod { get; set; }

        public int IncludeUsersWithForUser { get; set; }

        public int ReportedUsagePeriodForUser { get; set; }

        public bool AccessToLicenseConsumesEntitlements { get; set; }

        public int RuleForVirtualApplications { get; set; }

        public bool IsLicenseMobilityGranted { get; set; }

        public bool ReassignedToAnotherDevice { get; set; }

        public bool ReassignedToEndUser { get; set; }

        /// <summary>
        /// The day counts are kept apart for devices and end users, matching the two Reassigned
        /// flags above.
        /// </summary>
        public int MinimumDaysBeforeReassignmentToAnotherDevice { get; set; }

        public int MinimumDaysBeforeReassignmentToEndUser { get; set; }

        public bool EligibleForUseWithCloudServiceProvider { get; set; }

        public int MaximumVirtualProcessorPerLicense { get; set; }

        public int MaximumVirtualCoresPerInstance { get; set; }

        public int NumberOfCoresPerSocketLicense { get; set; }

        public bool ThirdPartyUsersMayUseLinkedApplications { get; set; }

        public bool PVULimitApplies { get; set; }

        /// <summary>
        /// This defaults to 0 when not set, so a zero can't be told apart from no value, and
        /// PVULimitApplies is kept as a separate flag.
        /// </summary>
        public int PVUEntitlementLimit { get; set; }
    }
}
