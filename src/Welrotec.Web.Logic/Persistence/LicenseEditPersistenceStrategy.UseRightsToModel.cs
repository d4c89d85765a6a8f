/*
 * Fills the UseRights section of the license edit model from three sources: a contract's product
 * use rights, the license's own property adapter, and saved exemption roles per computer role.
 * MapContractUseRightsToLicenseUseRights builds a standalone UseRights object from the contract,
 * while MapToModel_UseRights and MapToModel_Volatile write straight into model.UseRights from the
 * adapter. Branching on license type ID and on nullable contract fields picks the radio-style
 * option numbers the view model uses. For existing single-license edits, MapToModel_Volatile loads
 * the contract rights and then copies the upgrade and downgrade keys when the matching inherit
 * flags are set, so it must run after the version and edition option lists are built.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalveTix.Compliance.Database.API;
using Welrotec.Web.Data.ViewModels;
using GalveTix.Compliance.Logic.Core.API;
using GalveTix.Database.API;
using System.Data;
using Welrotec.Web.Core.Models;

namespace Welrotec.Web.Logic.Persistence
{
	/// <summary>
	/// Persistence strategy for converting between LicenseEditModel and LicensePropertyAdapter
	/// </summary>
	public partial class LicenseEditPersistenceStrategy : DynamicPersistenceStrategy<LicenseEditModel>
	{
		/// <summary>
		/// Map the useraights data from the contract, if any, to the UseRights view model
		/// </summary>
		/// <param name="adapter"></param>
		/// <param name="model"></param>
		/// <returns></returns>
		private LicenseEditModel_UseRights MapContractUseRightsToLicenseUseRights(LicensePropertyAdapter adapter, LicenseEditModel model)
		{
			// Returned as is when the license has no contract, so every field keeps its default.
			LicenseEditModel_UseRights userights = new LicenseEditModel_UseRights();
			// Check if there is a contract and get its productight properties if any
			LicenseContractProductUseRights contractProductUseRights = GetContractProductUseRightsByLicenseID(model.SoftwareLicenseID);
			// Each mapping below runs only when a contract record was found for this license ID.
			if(contractProductUseRights != null)
			{
				// The contract names come from the record as they are; no mapping below depends on
				// them.
				userights.InheritUpgradeFromContractName = contractProductUseRights.UpgradeContractName;
				userights.InheritDowngradeFromContractName = contractProductUseRights.DowngradeContractName;
				userights.InheritLicenseConsumptionFromContractName = contractProductUseRights.ConsumptionContractName;
				userights.InheritLicenseMobilityFromContractName = contractProductUseRights.MobilityContractName;
				userights.InheritProcessorLimitsFromContractName = contractProductUseRights.ProcessorContractName;
                userights.SecondUsageInheritFromContractName = contractProductUseRights.SecondUseContractName;
                userights.MultiUseInheritFromContractName = contractProductUseRights.MultiUseContractName;
                userights.CoverInstallsOnVMInheritFromContractName = contractProductUseRights.VirtualContractName;

				// Licence Upgrade Rights
				if (contractProductUseRights.LicenseUpgradeToVersion)
					userights.UpgradeRights = 1;
				else if (contractProductUseRights.LicenseUpgradeUntilContractExpiry && contractProductUseRights.EndDate != null)
				{
					// Expiry-based upgrade needs an EndDate: with
					// LicenseUpgradeUntilContractExpiry true but EndDate null, the code falls
					// through and UpgradeRights becomes 0.
					userights.UpgradeRights = 2;
					userights.UpgradeUntil = contractProductUseRights.EndDate;
				}
				else
					userights.UpgradeRights = 0;

				// The key passed depends only on whether UpgradeRights is 1, so options 0 and 2
				// get the same key; the option list is empty and no current value is passed.
				userights.UpgradeToVersion = UpdateProperty<int>((userights.UpgradeRights == 1) ? -1000000001 : -1000000002, Enumerable.Empty<KeyValuePair<object, string>>(), null);
				// Licence Downgrade Rights
            if (contractProductUseRights.LicenseDowngradeToVersion || contractProductUseRights.LicenseDowngradeToEdition)
            {
                // Either a version or an edition downgrade on the contract sets option 1; the
                // specific kinds are kept separately below.
                userights.DowngradeRights = 1;
            }
            else
					userights.DowngradeRights = 0;

				// Version and edition each get their own key from their own contract flag,
				// independent of DowngradeRights.
				userights.DowngradeToVersion =  UpdateProperty<int>(contractProductUseRights.LicenseDowngradeToVersion ? -1000000001 : -1000000002, Enumerable.Empty<KeyValuePair<object, string>>(), null);
				userights.DowngradeToEdition =  UpdateProperty<int>(contractProductUseRights.LicenseDowngradeToEdition ? -1000000001 : -1000000002, Enumerable.Empty<KeyValuePair<object, string>>(), null);

				// Right of second use
				if (contractProductUseRights.SecondUsageWorkLaptop)
					userights.RightOfSecondUse = 1;
				else if (contractProductUseRights.SecondUsageAtHome)
					userights.RightOfSecondUse = 2;
				else
					userights.RightOfSecondUse = 0;

				// Right of Multiple use
				if (model.IsUserLicenseType)
				{
					// For user licenses the computer limit drives the option: a limit of 3 gives
					// 2, while a limit of 1 or null gives 0, because a null comparison with 1 is
					// false.
					if (contractProductUseRights.LimitNumberOfComputersUserLicenseCanBeInstalledOn)
						userights.RightOfMultipleUse = (contractProductUseRights.NumberOfComputersAllowedPerUserLicensePoint > 1) ? 2 : 0;
					else
						userights.RightOfMultipleUse = 1;

					// Number of Application intalls allowed
					userights.MaximumInstallations = contractProductUseRights.NumberOfComputersAllowedPerUserLicensePoint ?? 0;
				}
				else //device license
				{ 
					// Same rule as the user branch, but uses the per-license-point application
					// install limit; for example a limit of 5 gives 2.
					if (contractProductUseRights.LimitNumberOfApplicationsEachLicensePointCovers)
						userights.RightOfMultipleUse = (contractProductUseRights.NumberOfApplicationInstallsAllowedPerLicensePoint > 1) ? 2 : 0;
					else
						userights.RightOfMultipleUse = 1;

					// Number of Application intalls allowed
					userights.MaximumInstallations = contractProductUseRights.NumberOfApplicationInstallsAllowedPerLicensePoint ?? 0;
				}

				// Type 41 is tested before UseHostProcessorInformation, so that license type never
				// gets option 1 here, even when the contract uses host processor information.
				if (model.LicenseTypeID == 41) // IBM PVU VM
				{
					if (contractProductUseRights.LimitNumberOfVirtualInstalls)
					{
						// A missing virtual install count becomes 0 through GetValueOrDefault.
						userights.RightsOnVirtualMachinesAndHosts = 3;
						userights.MaximumVmPerLicense = contractProductUseRights.NumberOfAllowedVirtualInstalls.GetValueOrDefault();
					}
					else
						userights.RightsOnVirtualMachinesAndHosts = 2;
				}
				else if (contractProductUseRights.UseHostProcessorInformation) // Host process
				{
					userights.RightsOnVirtualMachinesAndHosts = 1;
					// The VM-per-license values are set only for type 22 with the limit flag on;
					// other host-processor licenses leave LimitNumberOfVirtualInstalls and
					// VmPerLicense untouched.
					if (model.LicenseTypeID == 22 && contractProductUseRights.LimitNumberOfVirtualInstalls) // Based on host process and server licensing
					{
						userights.LimitNumberOfVirtualInstalls = contractProductUseRights.LimitNumberOfVirtualInstalls;
						// A null or zero count becomes 2, any other count is kept: null gives 2, 4
						// gives 4.
						userights.VmPerLicense = contractProductUseRights.NumberOfAllowedVirtualInstalls.GetValueOrDefault() == 0 ? 2 : contractProductUseRights.NumberOfAllowedVirtualInstalls.GetValueOrDefault(); ;
					}
				}
				else if (model.LicenseTypeID == 25) // IBM SVU
					userights.RightsOnVirtualMachinesAndHosts = 2;
				else
				{
					// Same limit rule as the type 41 branch, used for every other license type
					// without host processor information.
					if (contractProductUseRights.LimitNumberOfVirtualInstalls)
					{
						userights.RightsOnVirtualMachinesAndHosts = 3;
						userights.MaximumVmPerLicense = contractProductUseRights.NumberOfAllowedVirtualInstalls.GetValueOrDefault();
					}
					else
						userights.RightsOnVirtualMachinesAndHosts = 2;
				}

				// Copied whatever VM option was chosen above.
				userights.CountIncludeInstallationOnHostOs = contractProductUseRights.LimitVirtualInstallsIncludesHost;

				// IBM PVU (Processor Value Unit) - Countries and Regions (sub-capacity licensing)
				userights.AllowIBMPVUSubCapacityFromNonILMT = contractProductUseRights.AllowIBMPVUSubCapacityFromNonILMT;

				// Minimum Number Of Cores or Licenses Per Virtual Machine/LPAR
				if (contractProductUseRights.MinimumNumberOfLicensesPerVM != null)
				{
					// Left at its default when the contract has no minimum.
					userights.MinimumCoreLicensePerVm = contractProductUseRights.MinimumNumberOfLicensesPerVM.Value;
				}
				// Host
				if (contractProductUseRights.NumberOfAllowedProcessorsPerHost == null)
				{
					// A null per-host processor count is the only thing that turns this option
					// off.
					userights.ConsumeOneLicenseForEveryProcessor = false;
					userights.NumberOfProcessors = 0;
				}
				else
				{
					userights.ConsumeOneLicenseForEveryProcessor = true;
					userights.NumberOfProcessors = contractProductUseRights.NumberOfAllowedProcessorsPerHost.Value;
				}
				// Processor
				userights.MinimumProcessors = contractProductUseRights.MinimumNumberOfProcessors ?? 0;

				// Range Limits
				// the following will always be populated - the check displayed in the contract view will only reflect its importance
				userights.ReassignedToAnotherDevice = contractProductUseRights.ReassignmentTimeLimitAppliesDevice;
				// Device and user flags map one to one here.
				userights.ReassignedToEndUser = contractProductUseRights.ReassignmentTimeLimitAppliesUser;
				// the db backend does not have the ability to specify time limit applications by device or user
                userights.MinimumDaysBeforeReassignment = model.IsUserLicenseType ? contractProductUseRights.ReassignmentTimeLimitUser ?? 0 : contractProductUseRights.ReassignmentTimeLimitDevice ?? 0;
				// Each nullable numeric limit below collapses null to 0, so 0 and unset look the
				// same in the model.
				userights.EligibleForUseWithCloudServiceProvider = contractProductUseRights.LicenseMobilityApplies;
				userights.MaximumVirtualProcessorPerLicense = contractProductUseRights.NumberOfProcessorsPerOSE ?? 0;
				userights.MaximumVirtualCoresPerInstance = contractProductUseRights.TotalNumberOfCoresPerVMPerLicense ?? 0;
				userights.NumberOfCoresPerSocketLicense = contractProductUseRights.NumberOfCoresPerSocket ?? 0;
				userights.PVULimitApplies = contractProductUseRights.PVULimitApplies;
				userights.PVUEntitlementLimit = contractProductUseRights.PVULimit ?? 0;

				// Virtual Applications
				userights.ThirdPartyUsersMayUseLinkedApplications = contractProductUseRights.ThirdPartyAccessAllowed;
				// The contract has one AlwaysInstalled flag, so the user and computer fields
				// always match.
				userights.AlwaysInstalled_User = contractProductUseRights.AlwaysInstalled;
				userights.AlwaysInstalled_Computer = contractProductUseRights.AlwaysInstalled;

				// Consumption rules
				if (model.IsUserLicenseType)
				{
					// User licenses read the user usage period and device licenses read the device
					// one; a non-null period turns on option 1 and carries the value.
					if (contractProductUseRights.VirtualApplicationAccessMaximumUsagePeriodUser != null)
					{
						userights.IncludeUsersWith = 1;
						userights.ReportedUsagePeriod = contractProductUseRights.VirtualApplicationAccessMaximumUsagePeriodUser.GetValueOrDefault();
					}
					else
						userights.IncludeUsersWith = 0;
				}
				else
				{
					if (contractProductUseRights.VirtualApplicationAccessMaximumUsagePeriodDevice != null)
					{
						userights.IncludeUsersWith = 1;
						userights.ReportedUsagePeriod = contractProductUseRights.VirtualApplicationAccessMaximumUsagePeriodDevice.GetValueOrDefault();
					}
					else
						userights.IncludeUsersWith = 0;
				}

				// Three-state flag: null turns both consumption flags off and leaves
				// RuleForVirtualApplications unchanged, true gives rule 1, false gives rule 0.
				if (contractProductUseRights.AllowExternalRoamingUse == null)
				{
					userights.AccessToComputerLicenseConsumesEntitlements = false;
					userights.AccessToUserLicenseConsumesEntitlements = false;
				}
				else
				{
					userights.AccessToComputerLicenseConsumesEntitlements = true;
					userights.AccessToUserLicenseConsumesEntitlements = true;

					if (contractProductUseRights.AllowExternalRoamingUse.GetValueOrDefault())
						userights.RuleForVirtualApplications = 1;
					else
						userights.RuleForVirtualApplications = 0;
				}
			}

			return userights;
		}

		/// <summary>
		/// Update the UserRights section role exemption data from the saved Rules
		/// </summary>
		/// <param name="model"></param>
		private void FillExemptionsByDeviceRole(LicenseEditModel model) 
		{
			// The complete list of computer roles comes from the database; the rows saved for this
			// license say which of them are selected.
			ComplianceComputerRoleCollection dbRoles = this.DatabaseLayer.Procedures.ComplianceComputerRoleGetAllI18N();
			var savedRoles = DatabaseLayer.SoftwareLicenseExemptionRole
				.GetAllBySoftwareLicenseID(model.SoftwareLicenseID).ToList();

			// One entry per database role, whether saved or not, sorted by DefaultValue; OrderBy
			// is stable, so roles with equal DefaultValue keep the order the database returned.
			model.UseRights.ExemptionRoles = dbRoles.Select(r => GetExemptionLimitPerRoleFromSavedRoles(r, savedRoles)).OrderBy(r => r.DefaultValue).ToList();
		}

		//Compare computer role to currently saved role or not be selected
		private LicenseExemptionByDeviceRole GetExemptionLimitPerRoleFromSavedRoles(ComplianceComputerRole computerRole, List<SoftwareLicenseExemptionRole> savedRoles)
		{
			// Starts as Unlimited and unselected-ready; the saved row, if any, refines it below.
			LicenseExemptionByDeviceRole licenseExemptionRole = new LicenseExemptionByDeviceRole
			{
				ComplianceComputerRoleID = computerRole.ComplianceComputerRoleID,
				DefaultValue = computerRole.DefaultValue,
				ManageLicenses = computerRole.ManageLicenses,
				ExemptionLimitOptions = ExemptionLimitOption.Unlimited
			};

			// Matches on role ID and takes the first saved row, so any later duplicate rows for
			// the same role are ignored.
			var matchingRole = savedRoles.Where(r => r.ExemptionRoleID == computerRole.ComplianceComputerRoleID).FirstOrDefault();
			if (matchingRole != null)
			{
				licenseExemptionRole.Selected = true;
				licenseExemptionRole.LicenseExemptionRoleID = matchingRole.SoftwareLicenseExemptionRoleID;
				//NOTE- ExemptionLimit could be 0 or value, but IsExemptionLimitNull should be true/false
				if(!matchingRole.IsExemptionLimitNull)
				{
					licenseExemptionRole.ExemptionLimit = matchingRole.ExemptionLimit;
					// A non-null limit, including 0, switches the role to a custom limit; the null
					// flag decides this, not the value itself.
					licenseExemptionRole.ExemptionLimitOptions = ExemptionLimitOption.Custom;
				}
				else
				{
					// A selected role with a null limit stays Unlimited.
					licenseExemptionRole.ExemptionLimitOptions = ExemptionLimitOption.Unlimited;
				}			
			}
			else
			{
				// Roles with no saved row are shown unselected, keeping the default Unlimited
				// option.
				licenseExemptionRole.Selected = false;
			}

			return licenseExemptionRole;
		}

		/// <summary>
		/// Common mapping of data for virtual application consumption rules that apply to both 
		/// mapping from DB to LicenceEditModel and mapping from contract to LicenseEditModel
		/// </summary>
		/// <param name="model"></param>
		/// <param name="adapter"></param>
		private void MapVirtualApplicationConsumptionRules(LicenseEditModel model, LicensePropertyAdapter adapter)
		{
			// Same usage period rule as the contract mapping, read from the license's own stored
			// value.
			if (adapter.VirtualApplicationAccessMaximumUsagePeriod != null)
			{
				model.UseRights.IncludeUsersWith = 1;
				model.UseRights.ReportedUsagePeriod = adapter.VirtualApplicationAccessMaximumUsagePeriod.GetValueOrDefault();
			}
			else
			{
				model.UseRights.IncludeUsersWith = 0;
			}

			// Same three-state roaming rule as the contract mapping: null leaves
			// RuleForVirtualApplications as it was.
			if (adapter.AllowExternalRoamingUse == null)
			{
				model.UseRights.AccessToComputerLicenseConsumesEntitlements = false;
				model.UseRights.AccessToUserLicenseConsumesEntitlements = false;
			}
			else
			{
				model.UseRights.AccessToComputerLicenseConsumesEntitlements = true;
				model.UseRights.AccessToUserLicenseConsumesEntitlements = true;

				if (adapter.AllowExternalRoamingUse.GetValueOrDefault())
					model.UseRights.RuleForVirtualApplications = 1;
				else
					model.UseRights.RuleForVirtualApplications = 0;
			}
		}

		/// <summary>
		/// Mapping large amount of data required for the image del page
		/// </summary>
		/// <param name="adapter"></param>
		/// <param name="model"></param>
		/// <param name="onlyProduct"></param>
		private void MapToModel_UseRights(LicensePropertyAdapter adapter, LicenseEditModel model, SoftwareLicenseProductEditModel onlyProduct)
		{
			// Holds the IDs of all licensed products, while the single onlyProduct drives the
			// upgrade and downgrade fields.
			model.UseRights.SoftwareTitleProductIDs = adapter.LicensedProductsList.Select(prod => prod.SoftwareTitleProductID).ToArray();
			// Reset first so that any UpgradeEnabled other than 1 leaves option 0.
			model.UseRights.UpgradeRights = 0;

			// With upgrades enabled, a stored until-date gives option 2 and no date gives option
			// 1.
			if(onlyProduct.UpgradeEnabled == 1)
				model.UseRights.UpgradeRights = onlyProduct.UpgradeUntilDate.HasValue ? 2 : 1;

			// Copied even when upgrades are off, so a stale date can reach the model alongside
			// option 0.
			model.UseRights.UpgradeUntil = onlyProduct.UpgradeUntilDate;
			// DowngradeEnabled is copied as the option number directly.
			model.UseRights.DowngradeRights = onlyProduct.DowngradeEnabled;

			// Always update
			if (adapter.SecondUsageWorkLaptop)
				model.UseRights.RightOfSecondUse = 1;
			else if (adapter.SecondUsageAtHome)
				model.UseRights.RightOfSecondUse = 2;
			else
				model.UseRights.RightOfSecondUse = 0;

			// Must be set before the next branch, which uses it to choose between the user and
			// device installation limits.
			model.IsUserLicenseType = IsUserLicenseType(adapter.LicenseTypeID);

			if (model.IsUserLicenseType)
				MapRightOfMultipleUse(adapter.LimitUserInstallation, model.UseRights);
			else
				MapRightOfMultipleUse(adapter.LimitDeviceInstallation, model.UseRights);

			// VM Limits
			if (adapter.License.CoverInstallsOnVirtualMachines)
			{
				// Type 41 is excluded here, so with VM coverage on it falls to SetVMLimits
				// instead.
				if (adapter.License.UseHostProcessorInformation && adapter.LicenseTypeID != 41) // IBM PVU VM not supported
				{
					model.UseRights.RightsOnVirtualMachinesAndHosts = 1;
					// As in the contract mapping, a zero VM count becomes 2: 0 gives 2, 3 gives 3.
					if (adapter.LicenseTypeID == 22) // Based on host process and server licensing
					{
						model.UseRights.LimitNumberOfVirtualInstalls = adapter.License.LimitNumberOfVirtualInstalls;
						model.UseRights.VmPerLicense = adapter.License.NumberOfAllowedVirtualInstalls == 0 ? 2 : adapter.License.NumberOfAllowedVirtualInstalls;	
					}
				}
				else if (adapter.LicenseTypeID == 25) // IBM SVU
				{
					model.UseRights.RightsOnVirtualMachinesAndHosts = 2;
				}
				else
				{
					// Every covered license that is neither a host-processor case nor type 25
					// takes its VM option from the limit checkbox.
					SetVMLimits(adapter, model);				
				}
			}
			else if (adapter.LicenseTypeID == 41) // IBM PVU VM
			{
				// Type 41 without VM coverage still gets option 2 and a VM count of 2.
				model.UseRights.RightsOnVirtualMachinesAndHosts = 2;
				model.UseRights.MaximumVmPerLicense = 2;
				model.UseRights.CountIncludeInstallationOnHostOs = false;
			}
			else if (adapter.LicenseTypeID == 22) // VM
			{
				// Only VmPerLicense is set here; RightsOnVirtualMachinesAndHosts keeps whatever
				// value the model already had.
				model.UseRights.VmPerLicense = 2;
			}
			else
			{
				// Any other license without VM coverage is set to option 0.
				model.UseRights.RightsOnVirtualMachinesAndHosts = 0;
			}

			// Runs after the VM branch, so it replaces the false assigned for type 41 above.
			model.UseRights.CountIncludeInstallationOnHostOs = adapter.License.LimitVirtualInstallsIncludesHost;

			// IBM PVU (Processor Value Unit) - Countries and Regions (sub-capacity licensing)
			model.UseRights.AllowIBMPVUSubCapacityFromNonILMT = adapter.License.AllowIBMPVUSubCapacityFromNonILMT;

			// for Standard Device Licenses and Processor Licenses only
			// Minimum Number Of Cores or Licenses Per Virtual Machine/LPAR
			if (adapter.MinimumNumberOfLicensesPerVM != null)
				model.UseRights.MinimumCoreLicensePerVm = adapter.MinimumNumberOfLicensesPerVM.Value;

			// The null flag, not the stored value, decides whether one license per processor is
			// consumed.
			if (adapter.License.IsNumberOfAllowedProcessorsPerHostNull)
			{
				model.UseRights.ConsumeOneLicenseForEveryProcessor = false;
				model.UseRights.NumberOfProcessors = 0;
			}
			else
			{
				model.UseRights.ConsumeOneLicenseForEveryProcessor = true;
				model.UseRights.NumberOfProcessors = adapter.License.NumberOfAllowedProcessorsPerHost;
			}

			model.UseRights.MinimumProcessors = adapter.License.MinimumNumberOfProcessors;

			// Range Limits
			model.UseRights.ReassignedToAnotherDevice = adapter.UseRight.ReassignmentTimeLimitApplies;
			// The license stores one reassignment flag, so both device and user fields get the
			// same value.
			model.UseRights.ReassignedToEndUser = adapter.UseRight.ReassignmentTimeLimitApplies;
			// the db backend does not have the ability to specify time limit applications by device or user
			model.UseRights.MinimumDaysBeforeReassignment = adapter.UseRight.ReassignmentTimeLimit;
			// Unlike the contract mapping, these values are copied without any null-to-0 step.
			model.UseRights.EligibleForUseWithCloudServiceProvider = adapter.UseRight.LicenseMobilityApplies;
			model.UseRights.MaximumVirtualProcessorPerLicense = adapter.UseRight.NumberOfProcessorsPerOSE;
			model.UseRights.MaximumVirtualCoresPerInstance = adapter.UseRight.TotalNumberOfCoresPerVMPerLicense;
			model.UseRights.NumberOfCoresPerSocketLicense = adapter.UseRight.NumberOfCoresPerSocket;
			model.UseRights.PVULimitApplies = adapter.UseRightIBM.PVULimitApplies;
			model.UseRights.PVUEntitlementLimit = adapter.UseRightIBM.PVULimit;
			model.UseRights.ThirdPartyUsersMayUseLinkedApplications = adapter.UseRight.ThirdPartyAccessAllowed;
			model.UseRights.ProductUseRightsNotes = adapter.PURLComment;

			// Always update - no checkbox
			model.UseRights.AlwaysInstalled_User = adapter.AlwaysInstalled;
			// The single AlwaysInstalled flag feeds both the user and computer fields.
			model.UseRights.AlwaysInstalled_Computer = adapter.AlwaysInstalled;

			// Shared with the contract path so both sources turn usage period and roaming into the
			// same option numbers.
			MapVirtualApplicationConsumptionRules(model, adapter);

			// Inheritance flags exist only for a saved license edited on its own; new and
			// multi-edit licenses skip it.
			if (!adapter.IsMultiEdit && !adapter.IsNew)
				MapToModel_InheritFromContract(adapter, model, onlyProduct);

			// For IBM PVU licenses
			// Populate 16 cores/host and 8 cores/processor default parameter if these parameters are not set yet
			if (adapter.LicenseTypeID == 41)
			{
				// Both defaults depend on whether the per-host minimum is null: when it is unset,
				// the host value comes from m_minimumCoresPerHost and the processor value is 8;
				// otherwise both stored values are used.
				model.UseRights.MinimumCoresPerHost = adapter.UseRight.MinimumCoresPerHostNullable == null ? m_minimumCoresPerHost : adapter.UseRight.MinimumCoresPerHost;
				model.UseRights.MinimumCoresPerProcessor = adapter.UseRight.MinimumCoresPerHostNullable == null ? 8 : adapter.UseRight.MinimumCoresPerProcessor;
			}
		}

		/// <summary>
		/// Picks option 3 or 2 from the adapter's limit checkbox; callers reach it only for covered
		/// licenses in the final branch.
		/// </summary>
		private void SetVMLimits(LicensePropertyAdapter adapter, LicenseEditModel model)
		{
			// When the checkbox is on, NumericValue must hold a value, or reading Value throws
			// InvalidOperationException.
			if (adapter.LimitVirtualizationInstallation.CheckedValue)
			{
				// Option 3 carries the user-entered VM count as the per-license maximum.
				model.UseRights.RightsOnVirtualMachinesAndHosts = 3;
				model.UseRights.MaximumVmPerLicense = adapter.LimitVirtualizationInstallation.NumericValue.Value;
			}
			else
			{
				// With the checkbox off, types 41 and 22 still get a VM count of 2 in their own
				// fields.
				model.UseRights.RightsOnVirtualMachinesAndHosts = 2;
				if (adapter.LicenseTypeID == 41) // IBM PVU VM
				{
					model.UseRights.MaximumVmPerLicense = 2;
				}
				if (adapter.LicenseTypeID == 22) // VM
				{
					model.UseRights.VmPerLicense = 2;
				}
			}
		}

		/// <summary>
		/// Load remaining data not easily split into methods
		/// </summary>
		/// <param name="adapter"></param>
		/// <param name="model"></param>
		/// <param name="onlyProduct"></param>
		private void MapToModel_Volatile(LicensePropertyAdapter adapter, LicenseEditModel model, SoftwareLicenseProductEditModel onlyProduct)
		{
			// Each lookup field is passed to UpdateProperty with the stored ID, its lookup type
			// and the current model value.
			model.Duration           = UpdateProperty<int>(adapter.DurationID, typeof(SoftwareLicenseDuration), model.Duration);
			// Purchase type IDs below 1 are raised to 1, so a stored 0 is passed as 1.
			model.PurchasedAs        = UpdateProperty<int>(Math.Max(adapter.LicensePurchaseTypeID, 1), typeof(SoftwareLicensePurchaseType), model.PurchasedAs);
			model.LifeCycle          = UpdateProperty<int>(adapter.LicenseStatusID, typeof(LicenseStatus), model.LifeCycle);
			model.Compliance.ComplianceSection.ComplianceStatus  = UpdateProperty<int>(adapter.SoftwareLicenseComplianceStatusID, typeof(SoftwareLicenseComplianceStatus), model.Compliance.ComplianceSection.ComplianceStatus);
			// These three are copied directly, with no lookup step.
			model.Frequency          = adapter.ChargeBackPeriodTypeID;
			model.RetirementReason   = adapter.EndOfLifeReasonID;
			model.SoftwareLicenseMetricID = adapter.License.SoftwareLicenseMetricIDNullable;
			model.TierType           = UpdateProperty<int>(adapter.TierTypeID, typeof(SoftwareLicenseTierType), model.TierType);
			// A null Oracle legacy type is passed as 1; its options come from the static lookup,
			// passed through AddNone with 0.
			model.LegacyType         = UpdateProperty<int>(adapter.License.OracleLegacyLicenseTypeIDNullable.GetValueOrDefault(1),
										AddNone(m_staticLookup.Lookup(typeof(OracleLegacyLicenseType), null, null), 0),
										model.LegacyType);

			// Point rule sets are filtered by license type ID, except that type 17 filters by the
			// m_minimumCoresPerHost value instead.
			IEnumerable<SoftwareLicensePointsRuleSet> options = (from SoftwareLicensePointsRuleSet s in DatabaseLayer.SoftwareLicensePointsRuleSet.GetAll()
												  where s.SoftwareLicenseTypeID == (model.SoftwareLicenseTypeID == 17 ? m_minimumCoresPerHost : model.SoftwareLicenseTypeID)
												  select s);

            NameIDInfoI18NCollection pointRules = new NameIDInfoI18NCollection();
            foreach (var pt in options)
            {
                // Each rule set becomes a name/ID entry, with its description used for both name
                // fields.
                pointRules.Add(new NameIDInfoI18N(pt.SoftwareLicensePointsRuleSetID, pt.Description, pt.Description));
            }

			// Like the lookups above, the stored ID goes to UpdateProperty with its lookup type
			// and the current model value.
			model.Restrict_OS        = UpdateProperty<int>(adapter.TargetOperatingSystemTypeID, typeof(TargetOperatingSystemType), model.Restrict_OS);

			// Both flags are copied from the adapter as they are.
			model.UseRights.UseRightsAutoUpdated = adapter.UseRightsAutoUpdated;
			model.UseRights.ExemptCALs = adapter.ExemptCALs;
			// True when at least one licensed product has upgrade or downgrade enabled; an empty
			// product list gives false.
			model.UseRights.HasUpgradeAndDowngradeRights = adapter.LicensedProductsList.Where(slp => slp.UpgradeEnabled || slp.DowngradeEnabled).Any();
			// Records which product the single-product upgrade and downgrade fields belong to.
			model.UseRights.OnlyProductID = onlyProduct.SoftwareTitleProductID;

			// Options are queried with the product's current title ID and mapped by the named ID
			// and name columns; the key comes from the product's stored version ID.
			model.UseRights.UpgradeToVersion = UpdateProperty<int>(onlyProduct.UpgradeToVersionID, DatabaseLayer.Procedures.SoftwareTitleVersionGetAllByFullNameAndGreaterThanWeight(onlyProduct.CurrentSoftwareTitleID), "SoftwareTitleVersionID", "VersionName", model.UseRights.UpgradeToVersion);

			// Downgrade version options use the same current title ID, through the lesser-weight
			// procedure.
			model.UseRights.DowngradeToVersion = UpdateProperty<int>(onlyProduct.DowngradeToVersionID, DatabaseLayer.Procedures.SoftwareTitleVersionGetAllByFullNameAndLesserThanWeight(onlyProduct.CurrentSoftwareTitleID), "SoftwareTitleVersionID", "VersionName", model.UseRights.DowngradeToVersion);

			// Edition options use edition ID and name columns instead of version ones.
			model.UseRights.DowngradeToEdition = UpdateProperty<int>(onlyProduct.DowngradeToEditionID, DatabaseLayer.Procedures.SoftwareTitleEditionGetAllByFullNameAndLesserThanWeight(onlyProduct.CurrentSoftwareTitleID), "SoftwareTitleEditionID", "EditionName", model.UseRights.DowngradeToEdition);

			// The following is written so that multi-edit, inheritance from contracts is the responsibilty of the
			// front end.
			// 'Global Inherit from contract' is not supported at single or multi level: one inherits for each
			// Thus we only need to populate inheritance flags for existing licenses
			if (!adapter.IsMultiEdit && !adapter.IsNew)
			{
				// Must follow the three option lists above, because the keys copied next overwrite
				// the keys those calls just set.
				MapToModel_ContractUseRights(adapter, model, onlyProduct);
				// With inheritance on, the contract's key replaces the license's own stored
				// upgrade version.
				if (model.UseRights.InheritUpgradeFromContract)   model.UseRights.UpgradeToVersion.Key   = model.ContractUseRights.UpgradeToVersion.Key;
				// One downgrade inherit flag controls both the version key and the edition key.
				if (model.UseRights.InheritDowngradeFromContract)
				{
					model.UseRights.DowngradeToVersion.Key  = model.ContractUseRights.DowngradeToVersion.Key;
					model.UseRights.DowngradeToEdition.Key  = model.ContractUseRights.DowngradeToEdition.Key;
				}
			}
		}
	}
}
