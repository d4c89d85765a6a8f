/*
 * Holds a licence's use rights as flat fields for its edit model: virtual machine and processor
 * limits, upgrade and downgrade rights, second and multiple use, reassignment, PVU limits,
 * device-role exemptions and product links. Several rights are spread over three fields of one
 * stem: a bool, a nullable contract ID and a contract name, such as InheritUpgradeFromContract,
 * InheritUpgradeFromContractID and InheritUpgradeFromContractName. LicenseEditModel holds one
 * instance as UseRights, created with it, and a second as ContractUseRights, which stays null
 * until assigned.
 */
using System;
using System.Collections.Generic;
using Welrotec.Web.Core.Models;

namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// The use rights of a licence, as its edit model shows them.
    /// </summary>
    public class LicenseEditModel_UseRights
    {
        public bool AccessToComputerLicenseConsumesEntitlements { get; set; }

        public bool AccessToUserLicenseConsumesEntitlements { get; set; }

        public bool AllowIBMPVUSubCapacityFromNonILMT { get; set; }

        public bool AlwaysInstalled_Computer { get; set; }

        public bool AlwaysInstalled_User { get; set; }

        public bool ConsumeOneLicenseForEveryProcessor { get; set; }

        public bool CountIncludeInstallationOnHostOs { get; set; }

        /// <summary>
        /// Its bool and nullable ID are declared further down as
        /// CoverInstallsOnVMInheritFromContract and CoverInstallsOnVMInheritFromContractID.
        /// </summary>
        public string CoverInstallsOnVMInheritFromContractName { get; set; }

        public int? DowngradeRights { get; set; }

        public Welrotec.Web.Core.Models.StringWithKey<int> DowngradeToEdition { get; set; }

        public Welrotec.Web.Core.Models.StringWithKey<int> DowngradeToVersion { get; set; }

        public bool EligibleForUseWithCloudServiceProvider { get; set; }

        public int IncludeUsersWith { get; set; }

        /// <summary>
        /// Each Inherit...FromContractName field here has a bool and a nullable ID of the same stem
        /// further down.
        /// </summary>
        public string InheritDowngradeFromContractName { get; set; }

        public string InheritLicenseConsumptionFromContractName { get; set; }

        public string InheritLicenseMobilityFromContractName { get; set; }

        public string InheritProcessorLimitsFromContractName { get; set; }

        public string InheritUpgradeFromContractName { get; set; }

        public bool LimitNumberOfVirtualInstalls { get; set; }

        public int MaximumInstallations { get; set; }

        /// <summary>
        /// These nullable limits can be left unset, while MaximumInstallations and
        /// MaximumVmPerLicense are plain ints that default to zero.
        /// </summary>
        public int? MaximumVirtualCoresPerInstance { get; set; }

        public int? MaximumVirtualProcessorPerLicense { get; set; }

        public int MaximumVmPerLicense { get; set; }

        public int? MinimumCoreLicensePerVm { get; set; }

        public int? MinimumDaysBeforeReassignment { get; set; }

        public int? MinimumProcessors { get; set; }

        public string MultiUseInheritFromContractName { get; set; }

        public int? NumberOfCoresPerSocketLicense { get; set; }

        public int? NumberOfProcessors { get; set; }

        /// <summary>
        /// Kept apart from the PVULimitApplies flag, so either one can be set without the other.
        /// </summary>
        public int? PVUEntitlementLimit { get; set; }

        public bool PVULimitApplies { get; set; }

        public bool ReassignedToAnotherDevice { get; set; }

        public bool ReassignedToEndUser { get; set; }

        public int ReportedUsagePeriod { get; set; }

        public int RightOfMultipleUse { get; set; }

        public int RightOfSecondUse { get; set; }

        public int? RightsOnVirtualMachinesAndHosts { get; set; }

        public int RuleForVirtualApplications { get; set; }

        public string SecondUsageInheritFromContractName { get; set; }

        public bool ThirdPartyUsersMayUseLinkedApplications { get; set; }

        public int? UpgradeRights { get; set; }

        public Welrotec.Web.Core.Models.StringWithKey<int> UpgradeToVersion { get; set; }

        public DateTime? UpgradeUntil { get; set; }

        public int? VmPerLicense { get; set; }

        public bool CoverInstallsOnVMInheritFromContract { get; set; }

        public int? CoverInstallsOnVMInheritFromContractID { get; set; }

        public string ExemptCALs { get; set; }

        public bool HasUpgradeAndDowngradeRights { get; set; }

        /// <summary>
        /// Not created with the model, unlike ExemptionRoles and SoftwareLicenseProducts, so it is
        /// null until assigned.
        /// </summary>
        public HostedLocationOptionsModel HostedLocationOptions { get; set; }

        public bool InheritDowngradeFromContract { get; set; }

        public int? InheritDowngradeFromContractID { get; set; }

        public bool InheritLicenseConsumptionFromContract { get; set; }

        public int? InheritLicenseConsumptionFromContractID { get; set; }

        public bool InheritLicenseMobilityFromContract { get; set; }

        public int? InheritLicenseMobilityFromContractID { get; set; }

        public bool InheritProcessorLimitsFromContract { get; set; }

        public int? InheritProcessorLimitsFromContractID { get; set; }

        public bool InheritUpgradeFromContract { get; set; }

        public int? InheritUpgradeFromContractID { get; set; }

        public int? MinimumCoresPerHost { get; set; }

        public int? MinimumCoresPerProcessor { get; set; }

        public bool MultiUseInheritFromContract { get; set; }

        public int? MultiUseInheritFromContractID { get; set; }

        public int OnlyProductID { get; set; }

        public string ProductUseRightsNotes { get; set; }

        public bool SecondUsageInheritFromContract { get; set; }

        public int? SecondUsageInheritFromContractID { get; set; }

        /// <summary>
        /// Also null until assigned, since no initializer creates the array.
        /// </summary>
        public int[] SoftwareTitleProductIDs { get; set; }

        public bool UseRightsAutoUpdated { get; set; }

        /// <summary>
        /// Each entry holds one device role's exemption settings. The list is created empty.
        /// </summary>
        public List<LicenseExemptionByDeviceRole> ExemptionRoles { get; set; } = new List<LicenseExemptionByDeviceRole>();

        /// <summary>
        /// Changes to the licence's products, keyed by int and created empty so they can be
        /// recorded at once.
        /// </summary>
        public ListChanges<int, SoftwareLicenseProductChangesModel> SoftwareLicenseProducts { get; set; } = new ListChanges<int, SoftwareLicenseProductChangesModel>();
    }
}
