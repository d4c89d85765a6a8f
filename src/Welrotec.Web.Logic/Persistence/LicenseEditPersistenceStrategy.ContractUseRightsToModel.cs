/*
 * Maps license data from a LicensePropertyAdapter and a single product edit model onto a
 * LicenseEditModel for the edit screen. MapToModel_InheritFromContract sets each use-right group's
 * inherit-from-contract flag and contract ID. MapToModel_ContractUseRights then reads those same
 * flags, so the flags must be set first for it to copy the right groups. The remaining helpers
 * fill enterprise group assignment, hosted location options and multiple-use settings, and
 * IsUserLicenseType sorts a license type ID into user or non-user.
 */
using System.Web;
using GalveTix.Compliance.Data.API;
using Welrotec.Web.Data.ViewModels;
using GalveTix.Compliance.Logic.Core.API;
using Welrotec.Web.Data;
using GalveTix.Compliance.Common;
using Polly;
using GalveTix.Compliance.Logic.Core.Impl;
using Welrotec.Web.Core.Persistence;
using System.Data.SqlClient;
using System.Linq.Expressions;
using GalveTix.Compliance.Security.Common;

namespace Welrotec.Web.Logic.Persistence
{
    public partial class LicenseEditPersistenceStrategy : DynamicPersistenceStrategy<LicenseEditModel>
    {

        /// <summary>
        /// Overlays contract-derived values onto the model's own use rights, group by group, and
        /// only for groups whose inherit flag is already true on model.UseRights. Groups that are
        /// not inherited keep whatever license-level values the model already holds.
        /// </summary>
        private void MapToModel_ContractUseRights(LicensePropertyAdapter adapter,
            LicenseEditModel model,
            SoftwareLicenseProductEditModel onlyProduct)
        {
            // Contract use rights are built from the adapter and model by a helper in another part
            // of this class. They supply both the contract names and the values copied below.
            var contractUseRight = MapContractUseRightsToLicenseUseRights(adapter, model);
            // The upgrade and downgrade contract names come from the single product. Every other
            // inherited-from name comes from the contract use rights built above.
            model.UseRights.InheritUpgradeFromContractName = onlyProduct.InheritUpgradeFromContractName;
            model.UseRights.InheritDowngradeFromContractName = onlyProduct.InheritDowngradeFromContractName;
            model.UseRights.SecondUsageInheritFromContractName = contractUseRight.SecondUsageInheritFromContractName;
            model.UseRights.MultiUseInheritFromContractName = contractUseRight.MultiUseInheritFromContractName;
            model.UseRights.CoverInstallsOnVMInheritFromContractName = contractUseRight.CoverInstallsOnVMInheritFromContractName;
            model.UseRights.InheritProcessorLimitsFromContractName = contractUseRight.InheritProcessorLimitsFromContractName;
            model.UseRights.InheritLicenseConsumptionFromContractName = contractUseRight.InheritLicenseConsumptionFromContractName;
            model.UseRights.InheritLicenseMobilityFromContractName = contractUseRight.InheritLicenseMobilityFromContractName;
            // Keeps the whole contract rights object on the model as well, separate from the
            // individual fields copied into UseRights.
            model.ContractUseRights = contractUseRight;
            // Each block below runs only when its flag is true, and then replaces the license's
            // own values with the contract's. When the flag is false, the existing UseRights
            // values stay untouched.
            if (model.UseRights.InheritUpgradeFromContract)
            {
                model.UseRights.UpgradeRights = contractUseRight.UpgradeRights;
                model.UseRights.UpgradeUntil = contractUseRight.UpgradeUntil;
            }
            if (model.UseRights.InheritDowngradeFromContract)
            {
                model.UseRights.DowngradeRights = contractUseRight.DowngradeRights;
            }
            if (model.UseRights.SecondUsageInheritFromContract)
            {
                model.UseRights.RightOfSecondUse = contractUseRight.RightOfSecondUse;
            }
            // RightOfMultipleUse and MaximumInstallations are copied together, matching how
            // MapRightOfMultipleUse sets them as a pair.
            if (model.UseRights.MultiUseInheritFromContract)
            {
                model.UseRights.RightOfMultipleUse = contractUseRight.RightOfMultipleUse;
                model.UseRights.MaximumInstallations = contractUseRight.MaximumInstallations;
            }
            // The virtual machine group copies seven related fields under the single
            // CoverInstallsOnVM flag.
            if (model.UseRights.CoverInstallsOnVMInheritFromContract)
            {
                model.UseRights.RightsOnVirtualMachinesAndHosts = contractUseRight.RightsOnVirtualMachinesAndHosts;
                model.UseRights.MaximumVmPerLicense = contractUseRight.MaximumVmPerLicense;
                model.UseRights.CountIncludeInstallationOnHostOs = contractUseRight.CountIncludeInstallationOnHostOs;
                model.UseRights.AllowIBMPVUSubCapacityFromNonILMT = contractUseRight.AllowIBMPVUSubCapacityFromNonILMT;
                model.UseRights.MinimumCoreLicensePerVm = contractUseRight.MinimumCoreLicensePerVm;
                model.UseRights.VmPerLicense = contractUseRight.VmPerLicense;
                model.UseRights.LimitNumberOfVirtualInstalls = contractUseRight.LimitNumberOfVirtualInstalls;
            }
            if (model.UseRights.InheritProcessorLimitsFromContract)
            {
                model.UseRights.ConsumeOneLicenseForEveryProcessor = contractUseRight.ConsumeOneLicenseForEveryProcessor;
                model.UseRights.NumberOfProcessors = contractUseRight.NumberOfProcessors;
                model.UseRights.MinimumProcessors = contractUseRight.MinimumProcessors;
            }
            // The mobility flag also carries the cloud provider, virtual processor, core and PVU
            // limit fields, so they are all inherited as one group.
            if (model.UseRights.InheritLicenseMobilityFromContract)
            {
                model.UseRights.ReassignedToAnotherDevice = contractUseRight.ReassignedToAnotherDevice;
                model.UseRights.ReassignedToEndUser = contractUseRight.ReassignedToEndUser;
                model.UseRights.MinimumDaysBeforeReassignment = contractUseRight.MinimumDaysBeforeReassignment;
                model.UseRights.EligibleForUseWithCloudServiceProvider = contractUseRight.EligibleForUseWithCloudServiceProvider;
                model.UseRights.MaximumVirtualProcessorPerLicense = contractUseRight.MaximumVirtualProcessorPerLicense;
                model.UseRights.MaximumVirtualCoresPerInstance = contractUseRight.MaximumVirtualCoresPerInstance;
                model.UseRights.NumberOfCoresPerSocketLicense = contractUseRight.NumberOfCoresPerSocketLicense;
                model.UseRights.PVULimitApplies = contractUseRight.PVULimitApplies;
                model.UseRights.PVUEntitlementLimit = contractUseRight.PVUEntitlementLimit;
                model.UseRights.ThirdPartyUsersMayUseLinkedApplications = contractUseRight.ThirdPartyUsersMayUseLinkedApplications;
            }
            if (model.UseRights.InheritLicenseConsumptionFromContract)
            {
                model.UseRights.AlwaysInstalled_User = contractUseRight.AlwaysInstalled_User;
                model.UseRights.AlwaysInstalled_Computer = contractUseRight.AlwaysInstalled_Computer;
                model.UseRights.IncludeUsersWith = contractUseRight.IncludeUsersWith;
                model.UseRights.ReportedUsagePeriod = contractUseRight.ReportedUsagePeriod;
                model.UseRights.AccessToComputerLicenseConsumesEntitlements = contractUseRight.AccessToComputerLicenseConsumesEntitlements;
                model.UseRights.AccessToUserLicenseConsumesEntitlements = contractUseRight.AccessToUserLicenseConsumesEntitlements;
                model.UseRights.RuleForVirtualApplications = contractUseRight.RuleForVirtualApplications;
            }
        }

        /// <summary>
        /// Fills the inherit flag and contract ID for each use-right group. Upgrade and downgrade
        /// are read from the product edit model. The other five groups are read from the adapter's
        /// inherit objects through GetIsInheritFromContract and GetContractID.
        /// </summary>
        private static void MapToModel_InheritFromContract(LicensePropertyAdapter adapter, 
            LicenseEditModel model, 
            SoftwareLicenseProductEditModel onlyProduct)
        {
            model.UseRights.InheritUpgradeFromContract = onlyProduct.InheritUpgradeFromContract;
            model.UseRights.InheritUpgradeFromContractID = onlyProduct.InheritUpgradeFromContractID;

            model.UseRights.InheritDowngradeFromContract = onlyProduct.InheritDowngradeFromContract;
            model.UseRights.InheritDowngradeFromContractID = onlyProduct.InheritDowngradeFromContractID;

            model.UseRights.SecondUsageInheritFromContract = adapter.InheritRightsOfSecondUseFromContract.GetIsInheritFromContract();
            model.UseRights.SecondUsageInheritFromContractID = adapter.InheritRightsOfSecondUseFromContract.GetContractID();

            model.UseRights.MultiUseInheritFromContract = adapter.InheritRightsOfMultipleUseFromContract.GetIsInheritFromContract();
            model.UseRights.MultiUseInheritFromContractID = adapter.InheritRightsOfMultipleUseFromContract.GetContractID();

            model.UseRights.CoverInstallsOnVMInheritFromContract = adapter.InheritLicensingOnVMHostsFromContract.GetIsInheritFromContract();
            model.UseRights.CoverInstallsOnVMInheritFromContractID = adapter.InheritLicensingOnVMHostsFromContract.GetContractID();

            model.UseRights.InheritLicenseConsumptionFromContract = adapter.InheritLicenseConsumptionFromContract.GetIsInheritFromContract();
            model.UseRights.InheritLicenseConsumptionFromContractID = adapter.InheritLicenseConsumptionFromContract.GetContractID();

            model.UseRights.InheritLicenseMobilityFromContract = adapter.InheritLicenseMobilityFromContract.GetIsInheritFromContract();
            model.UseRights.InheritLicenseMobilityFromContractID = adapter.InheritLicenseMobilityFromContract.GetContractID();

            model.UseRights.InheritProcessorLimitsFromContract = adapter.InheritProcessorLimitsFromContract.GetIsInheritFromContract();
            model.UseRights.InheritProcessorLimitsFromContractID = adapter.InheritProcessorLimitsFromContract.GetContractID();
        }

        /// <summary>
        /// Translates the adapter's group allocation IDs into the enterprise consumption section of
        /// the model.
        /// </summary>
        private void MapToModel_GroupAssignments(LicensePropertyAdapter adapter, LicenseEditModel model)
        {
            // The raw allocation type ID is cast straight to EnterpriseGroupType, so its numeric
            // value has to match the enum's values.
            model.EnterpriseConsumption.EnterpriseGroup    = (EnterpriseGroupType)adapter.GroupAllocationTypeID;
            model.EnterpriseConsumption.BreachWhen = adapter.GroupAllocationReportingTypeID;
            // A positive rollup ID means counting by level, and that ID becomes the level. For
            // example, rollup 3 gives AssignmentCountType 1 and LevelValue 3. Rollup 0 or a
            // negative value gives AssignmentCountType 0 and LevelValue 1.
            model.EnterpriseConsumption.AssignmentCountType = adapter.GroupAllocationPurchaseRollupTypeID > 0 ? 1 : 0;
            if (adapter.GroupAllocationPurchaseRollupTypeID > 0)
            {
                model.EnterpriseConsumption.LevelValue = adapter.GroupAllocationPurchaseRollupTypeID;
            }
            else
            {
                model.EnterpriseConsumption.LevelValue = 1;
            }
        }

        /// <summary>
        /// Replaces any existing HostedLocationOptions with a new object built from the adapter's
        /// on-premises and cloud coverage flags plus the selected and available cloud providers.
        /// </summary>
        private void MapToModel_CloudServiceProvider(LicensePropertyAdapter adapter, LicenseEditModel model)
        {
            var result = new HostedLocationOptionsModel
            {
                OnPremises = adapter.UseRight.CoverOnPremise,
                AnyCloudServiceProviders = adapter.UseRight.CoverAllCloudProviders,
                SelectedCloudServiceProviders = adapter.SelectedCloudServiceProviders,
                CloudHostingProviders = adapter.CloudProviders
            };
            model.UseRights.HostedLocationOptions = result;
        }

        /// <summary>
        /// Turns a checkbox-with-number into RightOfMultipleUse and MaximumInstallations.
        /// </summary>
        private static void MapVirtualizedLicenseConsumption(GalveTix.Compliance.Logic.Core.API.CheckboxNumeric limitInstallation, LicenseEditModel_UseRights model)
        {
            // If the select License Consumption on Virtualized Hosts is checked then you need to set the RightOfMultipleUse
            if (limitInstallation.CheckedValue)
            {
                // A null NumericValue makes the lifted comparison false. For example, checked with
                // 5 gives 2, while checked with 1 or null gives 0.
                model.RightOfMultipleUse = limitInstallation.NumericValue > 1 ? 2 : 0;
            }
            else
            {
                // Unchecked gives 1 whatever the number is, but MaximumInstallations is still set
                // from NumericValue on the next step.
                model.RightOfMultipleUse = 1;
            }
            // A null number stores 0. For example, checked with 5 gives RightOfMultipleUse 2 and
            // MaximumInstallations 5.
            model.MaximumInstallations = limitInstallation.NumericValue ?? 0;
        }

        /// <summary>
        /// Applies the same mapping as MapVirtualizedLicenseConsumption: checked with a number
        /// above 1 gives 2, checked otherwise gives 0, and unchecked gives 1.
        /// </summary>
        private static void MapRightOfMultipleUse(GalveTix.Compliance.Logic.Core.API.CheckboxNumeric limitInstallation, LicenseEditModel_UseRights model)
        {
            if (limitInstallation.CheckedValue)
            {
                model.RightOfMultipleUse = limitInstallation.NumericValue > 1 ? 2 : 0;
            }
            else
            {

                model.RightOfMultipleUse = 1;
            }

            // MaximumInstallations follows NumericValue, or 0 when it is null, whether or not the
            // box is checked.
            model.MaximumInstallations = limitInstallation.NumericValue ?? 0;
        }

        /// <summary>
        /// Returns true only for the IDs listed in the true cases: 4, 5, 13, 17, 21, 26, 27, 28,
        /// 32, 37, 38, 40 and 42.
        /// </summary>
        public bool IsUserLicenseType(int licenseTypeID)
        {
            // Starts false, so any ID with no case, such as 1, 12, 34 to 36, or anything above 42,
            // returns false.
            bool isUserLicenseType = false;
            switch(licenseTypeID)
            {
                case 4:
                case 5:
                case 13:
                case 17:
                case 21:
                case 26:
                case 27:
                case 28:
                    isUserLicenseType = true;
                    break;
                // The false cases set the same value as the initial default, so they only make
                // those IDs explicit.
                case 29:
                case 30:
                case 31:
                    isUserLicenseType = false;
                    break;
                case 32:
                case 37:
                case 38:
                    isUserLicenseType = true;
                    break;
                case 39:
                    isUserLicenseType = false;
                    break;
                case 40:
                    isUserLicenseType = true;
                    break;
                case 41:
                    isUserLicenseType = false;
                    break;
                case 42:
                    isUserLicenseType = true;
                    break;
                case 2:
                case 3:
                case 6:
                case 7:
                case 8:
                case 9:
                case 10:
                case 11:
                case 14:
                case 15:
                case 16:
                case 18:
                case 19:
                case 20:
                case 22:
                case 23:
                case 24:
                case 25:
                case 33:
                    isUserLicenseType = false;
                    break;
            }
            return isUserLicenseType;
        }
    }
}
