/*
 * Maps contract records to and from ContractEditModel for the web editor, built on
 * DynamicPersistenceStrategy. Loading asks ContractPersistence for one property adapter per
 * contract ID, or a fresh adapter for ID 0. It maps each adapter into a model and merges extra
 * ones into the first for multi-edit. Saving runs the reverse mapping inside a session transaction
 * and lets ContractPersistence write the adapter with its queued child adapters. It then writes
 * vendor links, purchase links and payment-schedule removals, plus use-right rows and documents
 * for single edits, through the database layer. All reads and writes go through the Session and
 * DatabaseLayer inherited from the base class.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web.Mvc;
using DevExpress.Data.Filtering;
using DevExpress.Xpo;
using Welrotec.Web.Core;
using Welrotec.Web.Core.Models;
using Welrotec.Web.Core.Persistence;
using Welrotec.Web.Data.ViewModels;
using Welrotec.Web.Logic.Services.Contracts;
using Welrotec.Web.Logic.Services.EnterpriseGroups;
using Welrotec.Web.Logic.Services.SystemSettings;
using GalveTix.Compliance.Database.API;
using GalveTix.Compliance.Logic.Core.API;
using GalveTix.Compliance.Logic.Core.Impl;
using GalveTix.Database.API;

namespace Welrotec.Web.Logic.Persistence
{
    /// <summary>
    /// Persistence strategy for ContractEditModel keyed by contract ID. Most of the work is mapping
    /// between the model and ContractPropertyAdapter in both directions. Each load-side
    /// FillXxxInformation method has a save-side counterpart. Note the near-identical names
    /// FillUseRightsInformation (load) and FillUseRightInformation (save).
    /// </summary>
    public class ContractEditPersistenceStrategy : DynamicPersistenceStrategy<ContractEditModel>
    {
        /// <summary>
        /// Supplies the operator time-zone conversion when loading history dates and the default
        /// currency rate thunk when saving amounts.
        /// </summary>
        private readonly ISystemSettingsService m_systemSettings;
        /// <summary>
        /// Used only on load, to resolve a localized category path.
        /// </summary>
        private readonly IEnterpriseGroupsService m_enterpriseGroupsService;

        #region Constructors

        /// <summary>
        /// databaseLayer is handed to the base class; the other two dependencies go through Ensure
        /// before being stored in the fields.
        /// </summary>
        public ContractEditPersistenceStrategy(IComplianceDatabaseLayer databaseLayer, ISystemSettingsService systemSettings, IEnterpriseGroupsService enterpriseGroupsService)
            : base(databaseLayer)
        {
            Ensure.ArgumentNotNull("systemSettings", systemSettings);
            Ensure.ArgumentNotNull("enterpriseGroupsService", enterpriseGroupsService);

            m_systemSettings = systemSettings;
            m_enterpriseGroupsService = enterpriseGroupsService;
        }

        #endregion

        #region Overrides of DynamicPersistenceStrategy<ContractEditModel>

        /// <summary>
        /// Builds the model for a contract that does not exist yet. The single ID 0 makes
        /// GetPropertyAdapter create a new adapter of the given type instead of loading one.
        /// </summary>
        protected override ContractEditModel LoadEmptyCore(int? type)
        {
            Ensure.ArgumentPositive("type", type);

            return GetContractEditModel(new [] { 0 }, type);
        }

        /// <summary>
        /// Collects one ContractEditModel from one or more adapters. ContractPersistence invokes
        /// the callback once per adapter. The first call fills the returned model, which keeps the
        /// full contractIds array. Every later call maps into a throwaway model that
        /// ConsolidateModels folds into the first. If the callback never runs, the result stays
        /// null.
        /// </summary>
        private ContractEditModel GetContractEditModel(int[] contractIds, int? type)
        {
            ContractPersistence contractPersistence = new ContractPersistence(DatabaseLayer);
            ContractEditModel model = null;
            // Loaded once per call and shared by every adapter's model, so the type list is not
            // queried again for each contract in a multi-edit.
            NameIDInfoI18NCollection contractTypes = GetContractTypes();

            GetPropertyAdapter(contractIds, type, contractPersistence, (pa) =>
            {
                if (model == null)
                {
                    model = new ContractEditModel(contractIds);
                    // ContractType must be non-null before mapping, because
                    // FillModelGeneralInformation only writes the adapter's type key into an
                    // existing StringWithKey. General is just the placeholder key it overwrites.
                    model.ContractType = new StringWithKey<int>((int)ContractType.General, contractTypes);
                    MapToModel(pa, model);
                }
                else
                {
                    // Each extra contract is mapped on its own, with the same placeholder type,
                    // before being merged into the first model.
                    var itemModel = new ContractEditModel();
                    itemModel.ContractType = new StringWithKey<int>((int)ContractType.General, contractTypes);
                    MapToModel(pa, itemModel);
                    ConsolidateModels(model, itemModel);
                }

            });
            return model;
        }

        /// <summary>
        /// Returns every contract type from the database, sorted by display name. The list serves
        /// as the options behind ContractType on load, in the multi-edit save callback and on
        /// refresh.
        /// </summary>
        public NameIDInfoI18NCollection GetContractTypes()
        {
            // ReSharper disable PossibleNullReferenceException

            var types = new NameIDInfoI18NCollection(DatabaseLayer.ContractTypeInfo.GetAll());
            types.SortByDisplayName();
            return types;
            // ReSharper restore PossibleNullReferenceException
        }

        /// <summary>
        /// Chooses between creating and loading. Exactly one ID equal to 0 means a new contract of
        /// the given type, with a null type becoming 0 through GetValueOrDefault. Any other array,
        /// such as {5} or {3, 8}, loads existing contracts. The optional action is forwarded so
        /// ContractPersistence can call it per adapter. CreateCore passes no action and uses only
        /// the returned adapter.
        /// </summary>
        private ContractPropertyAdapter GetPropertyAdapter(int[] contractIds, int? type, ContractPersistence contractPersistence, Action<ContractPropertyAdapter> action = null)
        {
            ContractPropertyAdapter propertyAdapter = null;

            if (contractIds.Length == 1 && contractIds[0] == 0)
            {
                propertyAdapter = contractPersistence.CreateNewContractByContractTypeID(type.GetValueOrDefault(), true, action);
            }
            else
            {
                propertyAdapter = contractPersistence.GetPropertyAdapter(action, contractIds);
            }

            return propertyAdapter;
        }

        /// <summary>
        /// Load-side mapping: runs the general, ownership, history and use-right fill steps in that
        /// sequence, then copies custom properties through CustomPropertyHelper. MapToAdapter is
        /// the save-side counterpart.
        /// </summary>
        private void MapToModel(ContractPropertyAdapter propertyAdapter, ContractEditModel contractEditModel)
        {
            Ensure.ArgumentNotNull("propertyAdapter", propertyAdapter);
            Ensure.ArgumentNotNull("contractEditModel", contractEditModel);

            FillModelGeneralInformation(propertyAdapter, contractEditModel);
            FillOwnershipInformation(propertyAdapter, contractEditModel);
            FillHistoryInformation(propertyAdapter, contractEditModel);

            FillUseRightsInformation(propertyAdapter, contractEditModel);

            CustomPropertyHelper.LoadCustomPropertiesFromAdapter(contractEditModel, propertyAdapter);

        }

        /// <summary>
        /// Translates the adapter's use-right settings into the model's UseRights view. The
        /// IsXxxGranted flags are copied directly. Detail fields are copied only under their own
        /// flag, so a disabled right leaves the model's defaults in place.
        /// </summary>
        private void FillUseRightsInformation(ContractPropertyAdapter propertyAdapter, ContractEditModel contractEditModel)
        {
            contractEditModel.UseRights.IsUpgradeRightsGranted = propertyAdapter.LicenseUpgradeEnabled;
            contractEditModel.UseRights.IsDowngradeRightsGranted = propertyAdapter.LicenseDowngradeEnabled;
            contractEditModel.UseRights.IsRightOfSecondUseGranted = propertyAdapter.GrantSecondUseToLicense;
            contractEditModel.UseRights.IsRightOnVirtualMachinesAndHostsGranted = propertyAdapter.GrantVirtualInstallsToLicense;
            contractEditModel.UseRights.IsRightOfMultipleUseGranted = propertyAdapter.GrantLimitPointsToLicense;

            contractEditModel.UseRights.IsRightOnProcessorLimitsGranted = propertyAdapter.ProcessorLimitsEnabled;

            // The ContractUseRight and ContractUseRightIBM rows are queried only when one of these
            // four rights is on. Contracts that use none of them skip both queries.
            if (propertyAdapter.LicenseMobilityEnabled ||
                propertyAdapter.LicenseConsumptionEnabled ||
                propertyAdapter.ProcessorLimitsEnabled ||
                propertyAdapter.GrantVirtualInstallsToLicense)
            {
                FillAdditionalUseRightsInformation(propertyAdapter, contractEditModel);
            }

            // Upgrade details are read only when upgrades are enabled; FillUseRightInformation
            // applies the matching condition on save.
            if (propertyAdapter.LicenseUpgradeEnabled)
            {
                contractEditModel.UseRights.UpgradeToLatestVersion = propertyAdapter.LicenseUpgradeToVersion;
                contractEditModel.UseRights.UpgradeUntilExpiry = propertyAdapter.LicenseUpgradeUntilContractExpiry;
            }

            if (propertyAdapter.LicenseDowngradeEnabled)
            {
                contractEditModel.UseRights.DowngradeToAnyEdition = propertyAdapter.LicenseDowngradeToEdition;
                contractEditModel.UseRights.DowngradeToAnyVersion = propertyAdapter.LicenseDowngradeToVersion;
            }

            // RightOfSecondUse encodes a two-way choice as 1 when SecondUsageAtHome is true and 0
            // otherwise, so a null SecondUsageAtHome also gives 0. The save side decodes 0 as work
            // laptop and 1 as home.
            if (propertyAdapter.GrantSecondUseToLicense)
            {
                if (propertyAdapter.SecondUsageAtHome == true)
                {
                    contractEditModel.UseRights.RightOfSecondUse = 1;
                }
                else
                {
                    contractEditModel.UseRights.RightOfSecondUse = 0;
                }
            }

            // 2 is the default VM count per license. Only the NotAvailable branch below replaces
            // it, and only with a non-null NumberOfAllowedVirtualInstalls.
            contractEditModel.UseRights.VmPerLicense = 2;
            if (propertyAdapter.GrantVirtualInstallsToLicense)
            {
                // Picks the virtualization mode. The !UseHostProcessorInformation test matters
                // because saving NotAvailable sets that flag and also stores its own limit in
                // LimitVirtualizationInstallation, which may be checked; without the test that
                // contract would reload as Limited. Example: checked with 4 and the host flag
                // false gives Limited with MaximumVmPerLicense 4. NumericValue must hold a value
                // when the box is checked, since .Value on an empty Nullable throws
                // InvalidOperationException.
                if (propertyAdapter.LimitVirtualizationInstallation.CheckedValue &&
                    !propertyAdapter.UseHostProcessorInformation)
                {
                    contractEditModel.UseRights.RightsOnVirtualMachinesAndHosts = (int)UsageRightsLimitedEnum.Limited;
                    contractEditModel.UseRights.MaximumVmPerLicense = propertyAdapter.LimitVirtualizationInstallation.NumericValue.Value;
                }
                else if (propertyAdapter.CoverInstallsOnVirtualMachines)
                {
                    contractEditModel.UseRights.RightsOnVirtualMachinesAndHosts = (int)UsageRightsLimitedEnum.Unlimited;
                }
                else
                {
                    contractEditModel.UseRights.RightsOnVirtualMachinesAndHosts = (int)UsageRightsLimitedEnum.NotAvailable;
                    contractEditModel.UseRights.LimitNumberOfVirtualInstalls = propertyAdapter.LimitNumberOfVirtualInstalls;
                    contractEditModel.UseRights.VmPerLicense = propertyAdapter.NumberOfAllowedVirtualInstalls ?? 2;
                }
                // Copied for all three modes, not only for NotAvailable.
                contractEditModel.UseRights.CountIncludeInstallationOnHostOs = propertyAdapter.LimitVirtualInstallsIncludesHost;
            }

            if (propertyAdapter.GrantLimitPointsToLicense)
            {
                // A device limit counts as multiple use only when it is checked and above 1.
                // Example: checked with 3 gives RightOfMultipleUseForDevice 1 and
                // MaximumInstallationsForDevice 3. Checked with 1 gives 0 but still carries 1 as
                // the maximum. Unchecked with a null number gives 0 and 0.
                if (propertyAdapter.LimitDeviceInstallation.CheckedValue && propertyAdapter.LimitDeviceInstallation.NumericValue > 1)
                {
                    contractEditModel.UseRights.RightOfMultipleUseForDevice = 1;
                }
                else
                {
                    contractEditModel.UseRights.RightOfMultipleUseForDevice = 0;
                }

                contractEditModel.UseRights.MaximumInstallationsForDevice = propertyAdapter.LimitDeviceInstallation.NumericValue ?? 0;

                // Same rule for the per-user limit: the box must be checked and the number must
                // exceed 1.
                if (propertyAdapter.LimitUserDevices.CheckedValue && propertyAdapter.LimitUserDevices.NumericValue > 1)
                {
                    contractEditModel.UseRights.RightOfMultipleUseForUser = 1;
                }
                else
                {
                    contractEditModel.UseRights.RightOfMultipleUseForUser = 0;
                }

                contractEditModel.UseRights.MaximumInstallationsForUser = propertyAdapter.LimitUserDevices.NumericValue ?? 0;
            }
        }

        /// <summary>
        /// Reads detail values from the ContractUseRight and ContractUseRightIBM rows of the
        /// adapter's contract through LINQ queries on the session, taking the first row of each.
        /// Without a ContractUseRight row, every detail field, including ContractUseRightID, keeps
        /// the model's value. SaveAdditionalUseRightInformation treats an ID of 0 as a row to
        /// insert.
        /// </summary>
        private void FillAdditionalUseRightsInformation(ContractPropertyAdapter propertyAdapter, ContractEditModel contractEditModel)
        {
            var contractUseRights = Session.Query<ContractUseRight>().Where(ur => ur.ContractID == propertyAdapter.ContractID).FirstOrDefault();
            var contractUseRightIBM = Session.Query<ContractUseRightIBM>().Where(ur => ur.ContractID == propertyAdapter.ContractID).FirstOrDefault();

            if (contractUseRights != null)
            {
                // Carried into the model so a later save marks this row Changed instead of
                // inserting another one.
                contractEditModel.UseRights.ContractUseRightID = contractUseRights.ContractUseRightID;

                if (propertyAdapter.LicenseConsumptionEnabled)
                {
                    contractEditModel.UseRights.IsLicenseConsumptionRulesGranted = true;
                    contractEditModel.UseRights.AlwaysInstalled_ComputerOrUser = contractUseRights.AlwaysInstalled;
                    // The presence of a nullable period stands for the include-users option. A
                    // value gives 1 plus the period; null gives 0 and leaves the period field
                    // untouched. The save side writes null for 0, which keeps this encoding
                    // stable.
                    if (contractUseRights.VirtualApplicationAccessMaximumUsagePeriodDeviceNullable.HasValue)
                    {
                        contractEditModel.UseRights.IncludeUsersWith = 1;
                        contractEditModel.UseRights.ReportedUsagePeriod = contractUseRights.VirtualApplicationAccessMaximumUsagePeriodDevice;
                    }
                    else
                    {
                        contractEditModel.UseRights.IncludeUsersWith = 0;
                    }
                    if (contractUseRights.VirtualApplicationAccessMaximumUsagePeriodUserNullable.HasValue)
                    {
                        contractEditModel.UseRights.IncludeUsersWithForUser = 1;
                        contractEditModel.UseRights.ReportedUsagePeriodForUser = contractUseRights.VirtualApplicationAccessMaximumUsagePeriodUser;
                    }
                    else
                    {
                        contractEditModel.UseRights.IncludeUsersWithForUser = 0;
                    }
                    // AllowExternalRoamingUseNullable works as a tri-state. Null means access does
                    // not consume entitlements. True or false means it does, with
                    // RuleForVirtualApplications set to 1 or 0.
                    if (!contractUseRights.AllowExternalRoamingUseNullable.HasValue)
                    {
                        contractEditModel.UseRights.AccessToLicenseConsumesEntitlements = false;
                    }
                    else
                    {
                        contractEditModel.UseRights.AccessToLicenseConsumesEntitlements = true;
                        if (contractUseRights.AllowExternalRoamingUse)
                        {
                            contractEditModel.UseRights.RuleForVirtualApplications = 1;
                        }
                        else
                        {
                            contractEditModel.UseRights.RuleForVirtualApplications = 0;
                        }
                    }
                }

                // Mobility settings come from the same row. IsLicenseMobilityGranted is assigned
                // the flag, which is always true inside this branch.
                if (propertyAdapter.LicenseMobilityEnabled)
                {
                    contractEditModel.UseRights.IsLicenseMobilityGranted = propertyAdapter.LicenseMobilityEnabled;
                    contractEditModel.UseRights.ReassignedToAnotherDevice = contractUseRights.ReassignmentTimeLimitAppliesDevice;
                    contractEditModel.UseRights.ReassignedToEndUser = contractUseRights.ReassignmentTimeLimitAppliesUser;
                    contractEditModel.UseRights.MinimumDaysBeforeReassignmentToAnotherDevice = contractUseRights.ReassignmentTimeLimitDevice;
                    contractEditModel.UseRights.MinimumDaysBeforeReassignmentToEndUser = contractUseRights.ReassignmentTimeLimitUser;
                    contractEditModel.UseRights.EligibleForUseWithCloudServiceProvider = contractUseRights.LicenseMobilityApplies;
                    contractEditModel.UseRights.MaximumVirtualProcessorPerLicense = contractUseRights.NumberOfProcessorsPerOSE;
                    contractEditModel.UseRights.MaximumVirtualCoresPerInstance = contractUseRights.TotalNumberOfCoresPerVMPerLicense;
                    contractEditModel.UseRights.NumberOfCoresPerSocketLicense = contractUseRights.NumberOfCoresPerSocket;
                    contractEditModel.UseRights.ThirdPartyUsersMayUseLinkedApplications = contractUseRights.ThirdPartyAccessAllowed;
                }

                if (propertyAdapter.ProcessorLimitsEnabled)
                {
                    // A null per-host processor count means one license is not consumed per
                    // processor, and NumberOfProcessors becomes 0. On save, any count of 0 or less
                    // is written back as null, so the round trip keeps this state.
                    if (contractUseRights.IsNumberOfAllowedProcessorsPerHostNull)
                    {
                        contractEditModel.UseRights.ConsumeOneLicenseForEveryProcessor = false;
                        contractEditModel.UseRights.NumberOfProcessors = 0;
                    }
                    else
                    {
                        contractEditModel.UseRights.ConsumeOneLicenseForEveryProcessor = true;
                        contractEditModel.UseRights.NumberOfProcessors = contractUseRights.NumberOfAllowedProcessorsPerHost;
                    }
                    contractEditModel.UseRights.MinimumProcessors = contractUseRights.MinimumNumberOfProcessors;
                }

                if (propertyAdapter.GrantVirtualInstallsToLicense)
                {
                    contractEditModel.UseRights.AllowIBMPVUSubCapacityFromNonILMT = contractUseRights.AllowIBMPVUSubCapacityFromNonILMT;
                    contractEditModel.UseRights.MinimumCoreLicensePerVm = contractUseRights.MinimumNumberOfLicensesPerVM;
                }
            }

            // ContractUseRightIBM values are read only when license mobility is on, which matches
            // the save side writing them only under IsLicenseMobilityGranted. With PVULimitApplies
            // false, the limit is shown as 0.
            if (contractUseRightIBM != null && propertyAdapter.LicenseMobilityEnabled)
            {
                contractEditModel.UseRights.PVULimitApplies = contractUseRightIBM.PVULimitApplies;
                contractEditModel.UseRights.PVUEntitlementLimit = contractUseRightIBM.PVULimitApplies ? contractUseRightIBM.PVULimit : 0;
            }
        }

        /// <summary>
        /// Creation and update timestamps are converted from local time to the operator's time zone
        /// through the system settings service. Creator and updater are copied as stored.
        /// </summary>
        private void FillHistoryInformation(ContractPropertyAdapter propertyAdapter, ContractEditModel contractEditModel)
        {
            contractEditModel.CreatedBy = propertyAdapter.Contract.CreationUser;
            contractEditModel.CreationDate = m_systemSettings.ConvertToOperatorTimeZoneFromLocal(propertyAdapter.Contract.CreationDate);
            contractEditModel.LastUpdatedBy = propertyAdapter.Contract.UpdatedUser;
            contractEditModel.LastUpdatedDate = m_systemSettings.ConvertToOperatorTimeZoneFromLocal(propertyAdapter.Contract.UpdatedDate);
        }

        /// <summary>
        /// Each ownership group is mapped as an ID plus a display path taken from the adapter's
        /// loaded group objects. FillAdapterOwnershipInformation writes the IDs back on save.
        /// </summary>
        private void FillOwnershipInformation(ContractPropertyAdapter propertyAdapter, ContractEditModel contractEditModel)
        {
            contractEditModel.Ownership.LocationGroupExID = propertyAdapter.Contract.LocationID;
            contractEditModel.Ownership.LocationPath = propertyAdapter.Location.Path;

            contractEditModel.Ownership.CorporateUnitGroupExID = propertyAdapter.Contract.BusinessUnitID;
            contractEditModel.Ownership.CorporateUnitPath = propertyAdapter.Department.Path;

            contractEditModel.Ownership.CostCenterGroupExID = propertyAdapter.Contract.CostCenterID;
            contractEditModel.Ownership.CostCenterPath = propertyAdapter.CostCenter.Path;

            contractEditModel.CategoryGroupExID = propertyAdapter.Contract.CategoryID;
            // Prefers the localized path from the enterprise groups service and falls back to the
            // adapter's stored path only when the service returns null.
            contractEditModel.CategoryPath = m_enterpriseGroupsService.GetGroupExPathI18N(propertyAdapter.Category.GroupID) ?? propertyAdapter.Category.Path;
        }

        /// <summary>
        /// Copies the contract's identity, status, purchase program, levels, dates, amounts and
        /// related vendor or contract links into the model. A link is filled only when the related
        /// object is loaded and its ID passes IsValidId. Otherwise the model's link fields keep
        /// their current values.
        /// </summary>
        private static void FillModelGeneralInformation(ContractPropertyAdapter propertyAdapter, ContractEditModel contractEditModel)
        {
            // Only the key of the placeholder type set by the caller is updated; the option list
            // stays as the caller built it.
            if (contractEditModel.ContractType != null)
            {
                contractEditModel.ContractType.Key = propertyAdapter.ContractTypeID;
            }
            // Any access level other than Manage makes the model read-only. UpdateCore refuses to
            // save such contracts through EnsureAllowed.
            contractEditModel.IsReadOnly = !(propertyAdapter.AccessAllowed == PropertyAdapterAccess.Manage);
            contractEditModel.ContractId = propertyAdapter.ContractID;

            contractEditModel.ContractNo = propertyAdapter.ContractNo;
            contractEditModel.Description = propertyAdapter.ContractName;

            // A missing status maps to key 0, and the adapter's status list supplies the
            // selectable options.
            contractEditModel.Status = new StringWithKey<int>((propertyAdapter.ContractStatus == null ? 0 : propertyAdapter.ContractStatus.ID), propertyAdapter.ContractStatusList);

            // Sorted in place before wrapping, so the purchase program options appear by display
            // name.
            var purchaseProgramList = propertyAdapter.PurchaseProgramNameIDList;
            purchaseProgramList.SortByDisplayName();

            contractEditModel.PurchaseProgram = new StringWithKey<int>((propertyAdapter.PurchaseProgram == null ? 0 : propertyAdapter.PurchaseProgram.PurchaseProgramID), purchaseProgramList);

            contractEditModel.InitialPlatformQuantity = propertyAdapter.InitialPlatformQuantity;

            contractEditModel.SystemsLevel = propertyAdapter.Contract.MSSelectSystemLevelIDNullable;
            contractEditModel.ServersLevel = propertyAdapter.Contract.MSSelectServerLevelIDNullable;
            contractEditModel.ApplicationLevel = propertyAdapter.Contract.MSSelectApplicationLevelIDNullable;

            if ((propertyAdapter.Vendor != null) &&
                (IsValidId(propertyAdapter.Contract.VendorID)))
            {
                contractEditModel.General.PrimaryVendorId = propertyAdapter.Contract.VendorID;
                contractEditModel.General.PrimaryVendor = propertyAdapter.Vendor.VendorName;
            }

            if ((propertyAdapter.MasterContract != null) &&
                (IsValidId(propertyAdapter.MasterContractID)))
            {
                contractEditModel.General.MasterContractId = propertyAdapter.MasterContractID;
                contractEditModel.General.MasterContract = propertyAdapter.MasterContract.ContractName;
            }

            if ((propertyAdapter.PreviousContract != null) &&
                (IsValidId(propertyAdapter.PreviousContractID)))
            {
                contractEditModel.General.PreviousContractId = propertyAdapter.PreviousContractID;
                contractEditModel.General.PreviousContract = propertyAdapter.PreviousContract.ContractName;
            }

            contractEditModel.ReplacedContractBy = propertyAdapter.ReplacementContractName;

            contractEditModel.NeverExpires = propertyAdapter.NeverExpires;
            contractEditModel.SetEvergreen();

            contractEditModel.StartDate = propertyAdapter.StartDate;
            contractEditModel.NextRenewalDate = propertyAdapter.RenewalDate;
            contractEditModel.ExpiryDate = propertyAdapter.EndDate;
            contractEditModel.ReviewDate = propertyAdapter.PreExpiryDate;
            contractEditModel.LastRenewedDate = propertyAdapter.Contract.LastRenewedDateNullable;
            // Amounts travel as a nullable value plus a nullable currency rate ID;
            // FillAdapterGeneralInformation writes both back.
            contractEditModel.GlobalAmount = new CurrencyModel(propertyAdapter.Contract.TotalValueNullable, propertyAdapter.Contract.TotalValueRateIDNullable);

            contractEditModel.MonthlyAmount = new CurrencyModel(propertyAdapter.Contract.MonthlyValueNullable, propertyAdapter.Contract.MonthlyValueRateIDNullable);
            contractEditModel.Comments = propertyAdapter.Comments;

            // Contracts of either blocked type always present the Standard purchase program,
            // overriding what was set from the adapter above.
            if (contractEditModel.ContractType.Key == (int)ContractType.BeingBlockedByRenewal ||
                contractEditModel.ContractType.Key == (int)ContractType.BeingBlockedByReplacement)
            {
                contractEditModel.PurchaseProgram.Key = (int)PurchaseProgram.Standard;
            }
        }
        /// <summary>
        /// Loads one existing contract and then its alerts. Unlike LoadMultipleCore, the key first
        /// passes through Ensure.ArgumentPositive. A key of 0 reaching GetContractEditModel would
        /// create a new contract rather than load one.
        /// </summary>
        protected override ContractEditModel LoadCore(int key)
        {
            Ensure.ArgumentPositive("key", key);

            ContractEditModel model = GetContractEditModel(new [] { key }, null);
            LoadNotifications(model);

            return model;
        }

        /// <summary>
        /// Multi-edit load: all keys go into one GetContractEditModel call, so the result is the
        /// first contract's model merged with the others. Notifications are then fetched for
        /// model.ContractId as set during mapping.
        /// </summary>
        protected override ContractEditModel LoadMultipleCore(int[] keys)
        {
            var model = GetContractEditModel(keys, null);
            LoadNotifications(model);
            return model;
        }

        /// <summary>
        /// Runs the dbo.GetAlertsByContractIds stored procedure with the model's ContractId and
        /// converts the returned AlertInfo objects into notification models.
        /// </summary>
        private void LoadNotifications(ContractEditModel model)
        {
            var alerts = Session.GetObjectsFromSproc<AlertInfo>("dbo.GetAlertsByContractIds", model.ContractId);
            model.Notifications = NotificationModel.FillNotifications(alerts);
        }

        /// <summary>
        /// Creates a contract. A fresh adapter of the model's type, or General when no type is set,
        /// is built before the transaction starts. DoSave then maps and writes everything with the
        /// key array {0}. ExplicitCommitTransaction is reached only when DoSave returns; an
        /// exception leaves the using block without committing.
        /// </summary>
        protected override void CreateCore(ContractEditModel model)
        {
            ContractPersistence contractPersistence = new ContractPersistence(DatabaseLayer);
            ContractPropertyAdapter propertyAdapter = GetPropertyAdapter(new[] { 0 }, model.ContractType == null ? (int)ContractType.General : model.ContractType.Key, contractPersistence);

            using (Session.DoTransaction())
            {
                DoSave(model, contractPersistence, propertyAdapter, new [] { 0 });

                Session.ExplicitCommitTransaction();
            }
        }

        /// <summary>
        /// Save-side mapping from model to adapter. General and ownership fields go directly onto
        /// the adapter. Assets, licenses, responsibilities, terms and documents are added as child
        /// adapters to ModifiedChildPropertyAdapters, which travels with the adapter into
        /// ContractPersistence.Save. Use rights are mapped last.
        /// </summary>
        private void MapToAdapter(ContractPropertyAdapter propertyAdapter, ContractEditModel model)
        {
            FillAdapterGeneralInformation(propertyAdapter, model);
            FillAdapterOwnershipInformation(propertyAdapter, model);

            FillRelatedAssetsInformation(propertyAdapter, model);
            FillRelatedLicensesInformation(propertyAdapter, model);
            FillRelatedResponsibilities(propertyAdapter, model);

            FillContractTermsAndConditions(propertyAdapter, model);
            FillCustomProperties(propertyAdapter, model);

            FillContractDocuments(propertyAdapter, model);

            FillUseRightInformation(propertyAdapter, model);
        }

        /// <summary>
        /// Reverse of FillUseRightsInformation. All eight IsXxxGranted flags are always copied.
        /// Detail values are written only for granted rights, so switching a right off leaves the
        /// adapter's existing detail values unchanged.
        /// </summary>
        private void FillUseRightInformation(ContractPropertyAdapter propertyAdapter, ContractEditModel model)
        {
            propertyAdapter.LicenseUpgradeEnabled = model.UseRights.IsUpgradeRightsGranted;
            propertyAdapter.LicenseDowngradeEnabled = model.UseRights.IsDowngradeRightsGranted;
            propertyAdapter.GrantSecondUseToLicense = model.UseRights.IsRightOfSecondUseGranted;
            propertyAdapter.GrantLimitPointsToLicense = model.UseRights.IsRightOfMultipleUseGranted;
            propertyAdapter.GrantVirtualInstallsToLicense = model.UseRights.IsRightOnVirtualMachinesAndHostsGranted;
            propertyAdapter.LicenseMobilityEnabled = model.UseRights.IsLicenseMobilityGranted;
            propertyAdapter.LicenseConsumptionEnabled = model.UseRights.IsLicenseConsumptionRulesGranted;

            propertyAdapter.ProcessorLimitsEnabled = model.UseRights.IsRightOnProcessorLimitsGranted;

            if (model.UseRights.IsUpgradeRightsGranted)
            {
                // UpgradeUntilExpiry takes precedence over UpgradeToLatestVersion. Example:
                // ToLatest true and UntilExpiry false saves ToVersion true and UntilContractExpiry
                // false. UntilExpiry true and ToLatest false saves ToVersion false, and
                // UntilContractExpiry true only if the model has an ExpiryDate; without one it is
                // saved as false.
                propertyAdapter.LicenseUpgradeToVersion = model.UseRights.UpgradeUntilExpiry
                                                              ? false
                                                              : model.UseRights.UpgradeToLatestVersion;
                propertyAdapter.LicenseUpgradeUntilContractExpiry = (model.ExpiryDate.HasValue &&
                                                                     !model.UseRights.UpgradeToLatestVersion)
                                                                        ? model.UseRights.UpgradeUntilExpiry
                                                                        : false;
            }

            if (model.UseRights.IsDowngradeRightsGranted)
            {
                propertyAdapter.LicenseDowngradeToEdition = model.UseRights.DowngradeToAnyEdition;
                propertyAdapter.LicenseDowngradeToVersion = model.UseRights.DowngradeToAnyVersion;
            }

            if (model.UseRights.IsRightOfSecondUseGranted)
            {
                // Values 0 and 1 each set exactly one of the two flags; any other value clears
                // both.
                propertyAdapter.SecondUsageWorkLaptop = (model.UseRights.RightOfSecondUse == 0);
                propertyAdapter.SecondUsageAtHome = (model.UseRights.RightOfSecondUse == 1);
            }

            // A zero choice clears the limit entirely, leaving it unchecked with no number. A
            // non-zero choice stores the maximum. A maximum of 1 saved this way reloads as choice
            // 0, because the load side requires a number above 1.
            if (model.UseRights.IsRightOfMultipleUseGranted)
            {
                //For User
                propertyAdapter.LimitUserDevices = new CheckboxNumeric
                {
                    CheckedValue = model.UseRights.RightOfMultipleUseForUser != 0,
                    NumericValue = model.UseRights.RightOfMultipleUseForUser == 0 ? null : (int?)model.UseRights.MaximumInstallationsForUser
                };

                //For Device
                propertyAdapter.LimitDeviceInstallation = new CheckboxNumeric
                {
                    CheckedValue = model.UseRights.RightOfMultipleUseForDevice != 0,
                    NumericValue = model.UseRights.RightOfMultipleUseForDevice == 0 ? null : (int?)model.UseRights.MaximumInstallationsForDevice
                };
            }

            if (model.UseRights.IsRightOnVirtualMachinesAndHostsGranted)
            {
                // Each mode sets its own flag. NotAvailable sets UseHostProcessorInformation,
                // Unlimited sets CoverInstallsOnVirtualMachines, and Limited checks
                // LimitVirtualizationInstallation with MaximumVmPerLicense. Example: Limited with
                // 4 gives a checked limit of 4 and both flags false.
                propertyAdapter.UseHostProcessorInformation = (model.UseRights.RightsOnVirtualMachinesAndHosts == (int)UsageRightsLimitedEnum.NotAvailable);
                propertyAdapter.CoverInstallsOnVirtualMachines = (model.UseRights.RightsOnVirtualMachinesAndHosts == (int)UsageRightsLimitedEnum.Unlimited);
                propertyAdapter.LimitVirtualizationInstallation = new CheckboxNumeric
                    {
                        CheckedValue = (model.UseRights.RightsOnVirtualMachinesAndHosts == (int)UsageRightsLimitedEnum.Limited),
                        NumericValue = (model.UseRights.RightsOnVirtualMachinesAndHosts != (int)UsageRightsLimitedEnum.Limited) ? null : (int?)model.UseRights.MaximumVmPerLicense
                    };

                propertyAdapter.LimitVirtualInstallsIncludesHost = model.UseRights.CountIncludeInstallationOnHostOs;

                // For NotAvailable the limit object is replaced. It carries
                // LimitNumberOfVirtualInstalls as the check and VmPerLicense as the number,
                // defaulting to 2. This is why the load side keeps UseHostProcessorInformation out
                // of the Limited test.
                if (propertyAdapter.UseHostProcessorInformation)
                {
                    propertyAdapter.LimitVirtualizationInstallation = new CheckboxNumeric
                    {
                        CheckedValue = model.UseRights.LimitNumberOfVirtualInstalls,
                        NumericValue = model.UseRights.VmPerLicense ?? 2
                    };
                }
            }
        }

        /// <summary>
        /// Queues document link changes only when the model reports some. The contract's current
        /// related-documents adapter is loaded and its document list is replaced with what
        /// DocumentCommonHelper builds from the change set. DoSave also passes the same change set
        /// to UpdateDocuments after saving a single contract.
        /// </summary>
        private void FillContractDocuments(ContractPropertyAdapter adapter, ContractEditModel model)
        {
            if (model.DocumentChanges.HasChanges())
            {
                DocumentCommonHelper commonHelper = new DocumentCommonHelper(DatabaseLayer);
                var persistence = new ContractRelatedDocumentsPersistence(DatabaseLayer);
                var relatedCollections = persistence.GetRelatedDocuments(new[] { adapter.ContractID });

                relatedCollections.RelatedDocuments = commonHelper.RelatedDocuments(model.DocumentChanges, DocumentOwnerObjectType.Contract, adapter.ContractID);

                adapter.ModifiedChildPropertyAdapters.Add(relatedCollections);
            }
        }

        /// <summary>
        /// Rebuilds the adapter's property-value collection from scratch. It contains only
        /// properties that are defined for the model's contract type, present in the model and
        /// reported as changed. Values are converted to strings, null becomes an empty string, and
        /// every entry is marked Changed.
        /// </summary>
        private void FillCustomProperties(ContractPropertyAdapter adapter, ContractEditModel model)
        {
            adapter.ContractPropertyValueCollection = new ContractPropertyValueCollection();
            IDictionary<string, object> keyValues = model.GetCustomProperties();

            // Property definitions are looked up by ContractTypeID, so model.ContractType must be
            // set. A model property with no definition for that type is ignored.
            var properties = Session.GetObjectsByField<ContractProperty>("ContractTypeID", model.ContractType.Key);

            foreach (var contractProperty in properties)
            {
                if (keyValues.ContainsKey(contractProperty.PropertyName) && model.HasPropertyChanged(contractProperty.PropertyName))
                {
                    var value = new ContractPropertyValue();
                    value.ContractPropertyID = contractProperty.ContractPropertyID;
                    value.PropertyValue = model.GetPropertyValue(contractProperty.PropertyName).ConvertTo<string>() ?? string.Empty;
                    value.ModifyState = GalveTix.Database.API.DatabaseObject.ModifyStates.Changed;
                    adapter.ContractPropertyValueCollection.Add(value);
                }
            }
        }

        /// <summary>
        /// Builds a change-only list of terms and conditions. Added items become New entries.
        /// Updated and Removed items apply only when the contract's current list holds their ID and
        /// that ID is valid, so edits to terms that are no longer stored are dropped. The related
        /// adapter's list is replaced by this change list before it is queued.
        /// </summary>
        private void FillContractTermsAndConditions(ContractPropertyAdapter propertyAdapter, ContractEditModel model)
        {
            if (!model.TermsConditions.HasChanges())
            {
                return;
            }

            var termsAndCondtitionPersistence = new TermAndConditionPersistence(DatabaseLayer);
            var relatedTermsAndConditions =
                termsAndCondtitionPersistence.GetRelatedTermsAndConditions(propertyAdapter.ContractID);
            var currentTermsAndConditions = relatedTermsAndConditions.RelatedTermsAndConditions;
            var updateList = new TermAndConditionPropertyAdapterCollection();

            foreach (var termAndCondition in model.TermsConditions.Added)
            {
                updateList.Add(FillTermAndCondition(model.ContractId, termAndCondition, null, DatabaseObject.ModifyStates.New));
            }

            foreach (var termAndCondition in model.TermsConditions.Updated)
            {
                var existing =
                    currentTermsAndConditions.Where(tc => tc.TermAndConditionID == termAndCondition.TermsConditionID)
                        .FirstOrDefault();
                if (existing != null && IsValidId(existing.TermAndConditionID))
                {
                    var term = FillTermAndCondition(model.ContractId, termAndCondition, existing,
                                                    DatabaseObject.ModifyStates.Changed);
                    updateList.Add(term);
                }
            }

            foreach (var termAndCondition in model.TermsConditions.Removed)
            {
                var existing =
                    currentTermsAndConditions.Where(tc => tc.TermAndConditionID == termAndCondition.TermsConditionID)
                        .FirstOrDefault();
                if (existing != null && IsValidId(existing.TermAndConditionID))
                {
                    updateList.Add(FillTermAndCondition(model.ContractId, termAndCondition, existing,
                                                        DatabaseObject.ModifyStates.Removed));
                }
            }

            relatedTermsAndConditions.RelatedTermsAndConditions = updateList;

            propertyAdapter.ModifiedChildPropertyAdapters.Add(relatedTermsAndConditions);
        }

        /// <summary>
        /// Reuses the existing adapter object when one is given, so updates and removals modify the
        /// loaded instance; new terms get a fresh adapter carrying the model's ID. Null text fields
        /// are stored as empty strings, and ContractID is always the passed contract.
        /// </summary>
        private TermAndConditionPropertyAdapter FillTermAndCondition(int contractId, TermsConditionEditModel editedTermandCondition, TermAndConditionPropertyAdapter existingTermAndCondition, DatabaseObject.ModifyStates modifyState)
        {
            TermAndConditionPropertyAdapter adapter = null;

            if (existingTermAndCondition != null)
            {
                adapter = existingTermAndCondition;
            }
            else
            {
                adapter = new TermAndConditionPropertyAdapter();
                adapter.TermAndConditionID = editedTermandCondition.TermsConditionID;
            }

            adapter.TermAndConditionTypeID = editedTermandCondition.Type;
            adapter.Description = editedTermandCondition.TermsConditionDescription == null ? string.Empty : editedTermandCondition.TermsConditionDescription;
            adapter.Comments = editedTermandCondition.TermsConditionComments == null ? string.Empty : editedTermandCondition.TermsConditionComments;
            adapter.DocReference = editedTermandCondition.DocumentReference == null ? string.Empty : editedTermandCondition.DocumentReference;
            adapter.BeginDate = editedTermandCondition.BeginDate;
            adapter.EndDate = editedTermandCondition.EndDate;
            adapter.ModifyState = modifyState;
            adapter.ContractID = contractId;

            return adapter;
        }

        /// <summary>
        /// Same change-list pattern for responsible users. Added entries are matched by user and
        /// responsibility type, so adding a user who already holds that type is skipped. Updated
        /// and Removed entries are matched by ComplianceResponsibilityID. Removals are attempted
        /// only when the contract has stored responsibilities.
        /// </summary>
        private void FillRelatedResponsibilities(ContractPropertyAdapter propertyAdapter, ContractEditModel model)
        {
            if (!model.Responsibilities.HasChanges())
                return;

            var existingResponsibilities = DatabaseLayer.ComplianceResponsibility.GetAllByContractID(propertyAdapter.ContractID);
            var responsibleUsers = new UserResponsibilityInfoCollection();

            foreach (var responsibility in model.Responsibilities.Added)
            {
                var existing = existingResponsibilities.Where(a => a.ComplianceUserID == responsibility.ComplianceUserID && a.ResponsibilityTypeID == responsibility.ResponsibilityTypeId).FirstOrDefault();
                if (existing == null || !IsValidId(existing.ComplianceUserID))
                {
                    var assetResponsibility = FillUserResponsibilityInfo(propertyAdapter.ContractID, responsibility, null, DatabaseObject.ModifyStates.New);
                    responsibleUsers.Add(assetResponsibility);
                }
            }

            foreach (var responsibility in model.Responsibilities.Updated)
            {
                var existing = existingResponsibilities.Where(a => a.ComplianceResponsibilityID == responsibility.ComplianceResponsibilityID).FirstOrDefault();
                if (existing != null && IsValidId(existing.ComplianceResponsibilityID))
                {
                    var assetResponsibility = FillUserResponsibilityInfo(propertyAdapter.ContractID, responsibility, existing, DatabaseObject.ModifyStates.Changed);
                    responsibleUsers.Add(assetResponsibility);
                }

            }

            if (model.Responsibilities.Removed.Count > 0 && existingResponsibilities != null && existingResponsibilities.Count > 0)
            {
                foreach (var responsibility in model.Responsibilities.Removed)
                {
                    var existing = existingResponsibilities.Where(a => a.ComplianceResponsibilityID == responsibility.ComplianceResponsibilityID).FirstOrDefault();
                    if (existing != null && IsValidId(existing.ComplianceResponsibilityID))
                    {
                        var assetResponsibility = FillUserResponsibilityInfo(propertyAdapter.ContractID, responsibility, existing, DatabaseObject.ModifyStates.Removed);
                        responsibleUsers.Add(assetResponsibility);
                    }
                }
            }

            var relatedUserResponsibility = new ContractRelatedUserResponsibilityPropertyAdapter(model.ContractId);
            relatedUserResponsibility.RelatedUserResponsibility = responsibleUsers;

            propertyAdapter.ModifiedChildPropertyAdapters.Add(relatedUserResponsibility);
        }

        /// <summary>
        /// Merges edited values over stored ones. A null comment keeps the stored comment, or empty
        /// for new rows. Type None keeps the stored type, or Owner for new rows. An ID of 0 or less
        /// becomes InvalidID. The user comes from the stored row whenever one exists. Example: a
        /// new entry with type None, ID 0 and a null comment yields Owner, InvalidID and an empty
        /// comment.
        /// </summary>
        private static UserResponsibilityInfo FillUserResponsibilityInfo(int contractId, ContractResponsibilitesEditModel responsibility, ComplianceResponsibility existingResponsibility, DatabaseObject.ModifyStates modifyState)
        {
            var comment = responsibility.Comments == null ? (existingResponsibility == null ? string.Empty : existingResponsibility.Comment) : responsibility.Comments;
            var resType = responsibility.ResponsibilityTypeId == (int)UserResponsibilityType.None
                ? (existingResponsibility == null
                        ? (int)UserResponsibilityType.Owner
                        : existingResponsibility.ResponsibilityTypeID)
                : responsibility.ResponsibilityTypeId;
            var id = responsibility.ComplianceResponsibilityID <= 0
                ? (int) Welrotec.Web.Data.LogicHelper.InvalidID
                : responsibility.ComplianceResponsibilityID;
            var compUserId = existingResponsibility == null
                ? responsibility.ComplianceUserID
                : existingResponsibility.ComplianceUserID;

            var res = new UserResponsibilityInfo
            {
                ComplianceResponsibilityID = id,
                ResponsibilityTypeID = resType,
                ContractID = contractId,
                ComplianceUserID = compUserId,
                Comment = comment,
                ModifyState = modifyState,
            };
            return res;
        }

        /// <summary>
        /// When the Licenses tag is available and the license list has changes, every affected
        /// license ID is sent, with Remove set for those in Removed; with no changes it returns
        /// early. When the tag is not available, every license the contract service returns for
        /// this contract is sent with Remove set.
        /// </summary>
        private void FillRelatedLicensesInformation(ContractPropertyAdapter propertyAdapter, ContractEditModel model)
        {
            if (model.IsTagAvailable("Licenses"))
            {
                if (!model.Licenses.HasChanges())
                    return;

                var allAffectedIds = model.Licenses.GetAll();
                var removedIds = new HashSet<int>(model.Licenses.Removed);
                var relatedLicenses = new ContractRelatedSoftwareLicensePropertyAdapter(model.ContractId);
                relatedLicenses.RelatedSoftwareLicenses = new SoftwareLicenseInfoCollection(GetSoftwareLicenseInfoList(allAffectedIds, removedIds));

                propertyAdapter.ModifiedChildPropertyAdapters.Add(relatedLicenses);
            }
            else
            {
                // The service is resolved from the MVC DependencyResolver at call time rather than
                // passed into the constructor.
                var contractService = DependencyResolver.Current.GetService<IContractService>();
                var relatedLicenses = contractService.GetContractLicenses(model.ContractId, null);

                var relatedLicensesAdapter = new ContractRelatedSoftwareLicensePropertyAdapter(model.ContractId);
                relatedLicensesAdapter.RelatedSoftwareLicenses = new SoftwareLicenseInfoCollection(GetSoftwareLicenseInfoList(relatedLicenses));
                propertyAdapter.ModifiedChildPropertyAdapters.Add(relatedLicensesAdapter);
            }
        }

        /// <summary>
        /// Marks each listed license for removal; a null or empty input gives an empty list.
        /// </summary>
        private List<SoftwareLicenseInfo> GetSoftwareLicenseInfoList(IEnumerable<ContractLicensesListModel> relatedLicenses)
        {
            if (relatedLicenses == null || relatedLicenses.Count() == 0)
            {
                return new List<SoftwareLicenseInfo>();
            }

            return relatedLicenses.Select(a => new SoftwareLicenseInfo { SoftwareLicenseID = a.SoftwareLicenseID, Remove = true }).ToList();
        }

        /// <summary>
        /// Example: affected IDs {4, 9} with removed {9} give license 4 with Remove false and
        /// license 9 with Remove true.
        /// </summary>
        private static List<SoftwareLicenseInfo> GetSoftwareLicenseInfoList(IList<int> allAffectedIds, HashSet<int> removedIds)
        {
            return allAffectedIds
                .Select(a => new SoftwareLicenseInfo
                    {
                        SoftwareLicenseID = a,
                        Remove = removedIds.Contains(a)
                    })
                .ToList();
        }

        private static List<PurchaseOrderInfo> GetPurchaseOrderInfoList(IList<int> allAffectedIds, HashSet<int> removedIds)
        {
            return allAffectedIds
                .Select(a => new PurchaseOrderInfo
                {
                    PurchaseOrderID = a,
                    ModifyState = removedIds.Contains(a) ? GalveTix.Database.API.DatabaseObject.ModifyStates.Removed : GalveTix.Database.API.DatabaseObject.ModifyStates.New
                })
                .ToList();
        }


        /// <summary>
        /// With the Assets tag and pending asset changes, each affected ID is checked against the
        /// contract's current links. A linked asset is marked Removed when it is in the removed set
        /// and otherwise left as is. An asset not linked yet is appended as New, or as Removed when
        /// it is in the removed set.
        /// </summary>
        private void FillRelatedAssetsInformation(ContractPropertyAdapter propertyAdapter, ContractEditModel model)
        {
            if (model.IsTagAvailable("Assets"))
            {
                if (!model.Assets.HasChanges())
                    return;

                var allAffectedIds = model.Assets.GetAll();
                var removedIds = new HashSet<int>(model.Assets.Removed);

                var contractPersistence = new ContractPersistence(DatabaseLayer);
                var relatedAssets = contractPersistence.GetRelatedAssets(new[] { model.ContractId });

                AssetInfoCollection assetInfos = relatedAssets.RelatedAssets;
                if (assetInfos == null)
                {
                    assetInfos = new AssetInfoCollection();
                }
                foreach (var id in allAffectedIds)
                {
                    var existingItem = assetInfos.Where(a => a.AssetID == id).FirstOrDefault();
                    if (existingItem != null && IsValidId(existingItem.AssetID))
                    {
                        if (removedIds.Contains(id))
                        {
                            existingItem.ModifyState = GalveTix.Database.API.DatabaseObject.ModifyStates.Removed;
                        }
                    }
                    else
                    {
                        relatedAssets.RelatedAssets.Add(new AssetInfo { AssetID = id, ModifyState = removedIds.Contains(id) ? GalveTix.Database.API.DatabaseObject.ModifyStates.Removed : GalveTix.Database.API.DatabaseObject.ModifyStates.New });
                    }
                }

                propertyAdapter.ModifiedChildPropertyAdapters.Add(relatedAssets);
            }
            else
            {
                // Without the Assets tag, an existing asset link is kept only when the asset has a
                // payment schedule on this contract; the others are marked Removed. Example: asset
                // 7, whose AssetContract row has a payment schedule, counts 1 and stays; asset 9,
                // with none, counts 0 and is removed.
                var contractPersistence = new ContractPersistence(DatabaseLayer);
                var relatedAssets = contractPersistence.GetRelatedAssets(new[] { model.ContractId });
                AssetInfoCollection existingRelatedAssets = relatedAssets.RelatedAssets;

                if (existingRelatedAssets == null || existingRelatedAssets.Count() == 0)
                {
                    return;
                }

                var assetContracts = DatabaseLayer.Procedures.AssetContractGetAllByManyContractID(new[] { model.ContractId });
                var paymentSchedules = DatabaseLayer.Procedures.AssetContractPaymentScheduleGetAllByManyAssetID(existingRelatedAssets.Select(a => a.AssetID).ToArray());

                for (int index = 0; index < existingRelatedAssets.Count(); index++)
                {
                    int co = 0;
                    // Rebuilds the join of this contract's asset links with their payment
                    // schedules for every asset and counts the matches for the current AssetID.
                    // Only zero versus non-zero matters.
                    co = assetContracts.Join(paymentSchedules, ac => ac.AssetContractID, acps => acps.AssetContractID, (ac, acps) => new { ac, acps }).Where(a => a.ac.AssetID == existingRelatedAssets[index].AssetID).Select(a => a.acps.AssetContractID).Count();

                    if (co == 0)
                    {
                        existingRelatedAssets[index].ModifyState = GalveTix.Database.API.DatabaseObject.ModifyStates.Removed;
                    }
                }
                propertyAdapter.ModifiedChildPropertyAdapters.Add(relatedAssets);
            }

        }

        /// <summary>
        /// Sets both the group objects and the raw group IDs on the contract. An empty group ID
        /// becomes GroupEx(0) rather than null.
        /// </summary>
        private void FillAdapterOwnershipInformation(ContractPropertyAdapter propertyAdapter, ContractEditModel contractEditModel)
        {
            propertyAdapter.Location = GetGroupEx(contractEditModel.Ownership.LocationGroupExID);
            propertyAdapter.Department = GetGroupEx(contractEditModel.Ownership.CorporateUnitGroupExID);
            propertyAdapter.CostCenter = GetGroupEx(contractEditModel.Ownership.CostCenterGroupExID);
            propertyAdapter.Category = GetGroupEx(contractEditModel.CategoryGroupExID);

            propertyAdapter.Contract.LocationID = contractEditModel.Ownership.LocationGroupExID;
            propertyAdapter.Contract.BusinessUnitID = contractEditModel.Ownership.CorporateUnitGroupExID;
            propertyAdapter.Contract.CostCenterID = contractEditModel.Ownership.CostCenterGroupExID;
            propertyAdapter.Contract.CategoryID = contractEditModel.CategoryGroupExID;
        }

        /// <summary>
        /// Null or empty IDs map to a GroupEx built from 0; any other string goes to the string
        /// constructor unchanged.
        /// </summary>
        private GalveTix.Compliance.Database.API.GroupEx GetGroupEx(string groupExId)
        {
            if (string.IsNullOrEmpty(groupExId))
            {
                return new GalveTix.Compliance.Database.API.GroupEx(0);
            }

            return new GalveTix.Compliance.Database.API.GroupEx(groupExId);
        }

        /// <summary>
        /// Writes the model's general fields onto the adapter and its Contract object. A missing
        /// ContractType falls back to General, and the status is sent as an entry carrying only its
        /// ID.
        /// </summary>
        private void FillAdapterGeneralInformation(ContractPropertyAdapter propertyAdapter, ContractEditModel contractEditModel)
        {
            propertyAdapter.Contract.ContractTypeID = contractEditModel.ContractType == null ? (int)ContractType.General : contractEditModel.ContractType.Key;
            propertyAdapter.ContractNo = contractEditModel.ContractNo;
            propertyAdapter.ContractName = contractEditModel.Description;
            propertyAdapter.ContractStatus = new NameIDInfoI18N() {ID = contractEditModel.Status.Key };
            propertyAdapter.InitialPlatformQuantity = contractEditModel.InitialPlatformQuantity;

            // Null levels count as 0. A non-zero level becomes an entry with that ID and blank
            // texts, while 0 gives an empty entry. The raw nullable IDs are also written to the
            // contract, so null stays null there.
            var systemLevel = contractEditModel.SystemsLevel ?? 0;
            var serverLevel = contractEditModel.ServersLevel ?? 0;
            var applicationLevel = contractEditModel.ApplicationLevel ?? 0;

            if (systemLevel != 0)
            {
                propertyAdapter.MSSelectSystemLevel = new NameIDInfoI18N(systemLevel, "", "");
            }
            else
            {
                propertyAdapter.MSSelectSystemLevel = new NameIDInfoI18N();
            }

            if (serverLevel != 0)
            {
                propertyAdapter.MSSelectServerLevel = new NameIDInfoI18N(serverLevel, "", "");
            }
            else
            {
                propertyAdapter.MSSelectServerLevel = new NameIDInfoI18N();
            }

            if (applicationLevel != 0)
            {
                propertyAdapter.MSSelectApplicationLevel = new NameIDInfoI18N(applicationLevel, "", "");
            }
            else
            {
                propertyAdapter.MSSelectApplicationLevel = new NameIDInfoI18N();
            }

            propertyAdapter.Contract.MSSelectSystemLevelIDNullable = contractEditModel.SystemsLevel;
            propertyAdapter.Contract.MSSelectServerLevelIDNullable = contractEditModel.ServersLevel;
            propertyAdapter.Contract.MSSelectApplicationLevelIDNullable = contractEditModel.ApplicationLevel;

            // Vendor, master contract and previous contract are set only for IDs that pass
            // IsValidId; otherwise the adapter's value is set to null.
            if (IsValidId(contractEditModel.General.PrimaryVendorId))
            {
                propertyAdapter.Vendor = new Vendor(contractEditModel.General.PrimaryVendorId ?? 0);
            }
            else
            {
                propertyAdapter.Vendor = null;
            }

            if (IsValidId(contractEditModel.General.MasterContractId))
            {
                propertyAdapter.MasterContractID = contractEditModel.General.MasterContractId;
            }
            else
            {
                propertyAdapter.MasterContractID = null;
            }

            if (IsValidId(contractEditModel.General.PreviousContractId))
            {
                propertyAdapter.PreviousContractID = contractEditModel.General.PreviousContractId;
            }
            else
            {
                propertyAdapter.PreviousContractID = null;
            }

            // The purchase program is stored only when the PurchaseProgram tag is available and
            // the key is valid. In every other case the contract's purchase program is flagged as
            // null.
            if (contractEditModel.IsTagAvailable("PurchaseProgram") && contractEditModel.PurchaseProgram != null && IsValidId(contractEditModel.PurchaseProgram.Key))
            {
                propertyAdapter.Contract.PurchaseProgramID = contractEditModel.PurchaseProgram.Key;
            }
            else
            {
                propertyAdapter.Contract.IsPurchaseProgramIDNull = true;
            }

            // A never-expiring contract discards any expiry date in the model; otherwise
            // ExpiryDate is copied as is, including null.
            if (contractEditModel.GetNeverExpires())
            {
                propertyAdapter.NeverExpires = true;
                propertyAdapter.EndDate = null;
            }
            else
            {
                propertyAdapter.NeverExpires = false;
                propertyAdapter.EndDate = contractEditModel.ExpiryDate;
            }

            propertyAdapter.StartDate = contractEditModel.StartDate;
            propertyAdapter.RenewalDate = contractEditModel.NextRenewalDate;
            propertyAdapter.PreExpiryDate = contractEditModel.ReviewDate;


            // Null is recorded through the IsLastRenewedDateNull flag instead of by assigning a
            // value.
            if (!contractEditModel.LastRenewedDate.HasValue)
            {
                propertyAdapter.Contract.IsLastRenewedDateNull = true;
            }
            else
            {
                propertyAdapter.Contract.LastRenewedDate = contractEditModel.LastRenewedDate.Value;
            }

            var contract = propertyAdapter.Contract;
            // The default-rate thunk is fetched once and handed to GetRateID for both amounts, so
            // each amount can resolve its rate ID from it.
            var getDefaultCurrencyRate = m_systemSettings.GetDefaultCurrencyRateThunk();
            contract.TotalValueNullable = contractEditModel.GlobalAmount.Value;
            contract.TotalValueRateIDNullable = contractEditModel.GlobalAmount.GetRateID(getDefaultCurrencyRate);
            contract.MonthlyValueNullable = contractEditModel.MonthlyAmount.Value;
            contract.MonthlyValueRateIDNullable = contractEditModel.MonthlyAmount.GetRateID(getDefaultCurrencyRate);
            propertyAdapter.Comments = contractEditModel.Comments;
        }

        /// <summary>
        /// An ID is valid when it has a value that differs from LogicHelper.InvalidID. Zero and
        /// negative values are not rejected here.
        /// </summary>
        private static bool IsValidId(int? id)
        {
            if (!id.HasValue || id == (int)Data.LogicHelper.InvalidID)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// String form: null, empty or non-numeric text is invalid; otherwise the parsed number
        /// goes through the int check. Example: "12" is checked as 12, while "x1" is rejected.
        /// </summary>
        private static bool IsValidId(string id)
        {
            var val = 0;
            if (string.IsNullOrEmpty(id) || !int.TryParse(id, out val))
            {
                return false;
            }
            return IsValidId(val);
        }

        /// <summary>
        /// Saves edits to one contract, or to model.Ids when IsMultiEdit is set, in which case key
        /// is not used. A fresh adapter and an original model are loaded from the database first,
        /// and the original's read-only state gates the save through EnsureAllowed.
        /// Concurrency.TryMerge receives the model in two argument positions and the original. If
        /// it fails, a NotSupportedException is thrown and the commit is skipped.
        /// </summary>
        protected override void UpdateCore(int key, ContractEditModel model)
        {
            ContractPersistence contractPersistence = new ContractPersistence(DatabaseLayer);
            var ids = model.IsMultiEdit ? model.Ids : new[] { key };
            ContractPropertyAdapter propertyAdapter = contractPersistence.GetPropertyAdapter(ids);
            ContractEditModel originalModel = GetContractEditModel(ids, null);
            EnsureAllowed(!originalModel.IsReadOnly);

            using (var transaction = Session.DoTransaction())
            {
                List<ConcurrencyConflict> conflicts;
                if (Concurrency.TryMerge(model, model, originalModel, out conflicts))
                {
                    DoSave(model, contractPersistence, propertyAdapter, ids);
                    Session.ExplicitCommitTransaction();
                }
                else
                {
                    throw new NotSupportedException("Handling of concurrency conflicts is not supported.");
                }
            }
        }

        /// <summary>
        /// Shared save path for create and update. It returns the saved contract ID and also stores
        /// it in model.ContractId. A single edit maps the whole model onto one adapter and also
        /// saves documents, use rights and inheritance rules. Multi-edit instead lets
        /// ContractPersistence.Save invoke a callback per contract adapter. Vendor, purchase and
        /// payment-schedule updates run for model.ContractId in both cases.
        /// </summary>
        private int DoSave(ContractEditModel model, ContractPersistence contractPersistence, ContractPropertyAdapter propertyAdapter, int[] keys)
        {
            if (!model.IsMultiEdit)
            {
                MapToAdapter(propertyAdapter, model);

                // Read before Save, which takes the adapter by ref.
                // SaveAdditionalUseRightInformation uses it to choose between inserting and
                // updating the use-right rows.
                var isNew = propertyAdapter.IsNew;
                // For a new contract this is where model.ContractId gets the value that every
                // later step uses.
                model.ContractId = contractPersistence.Save(ref propertyAdapter, keys);
                UpdateDocuments(model.ContractId, model);

                // Runs after Save so model.ContractId is available as the ContractID of both
                // use-right rows.
                SaveAdditionalUseRightInformation(propertyAdapter, model, isNew);

                UpdateLicenseWithInheritanceRules(model);
            }
            else
            {
                var contractTypes = GetContractTypes();

                // Per contract: load its current values into a fresh model, overlay the multi-edit
                // values with UpdateFromConsolidatedModel, and map the result back onto that
                // contract's adapter.
                model.ContractId = contractPersistence.Save((singleObjectPropertyAdapter) =>
                    {
                        var editModel = new ContractEditModel();
                        editModel.ContractType = new StringWithKey<int>((int)ContractType.General, contractTypes);

                        MapToModel(singleObjectPropertyAdapter, editModel);
                        UpdateFromConsolidatedModel(model, editModel);
                        MapToAdapter(singleObjectPropertyAdapter, editModel);
                    }, ref propertyAdapter, keys);
            }

            // Loaded once and shared by both vendor calls; each call filters the list by its own
            // ThirdParty flag.
            var contractVendors = DatabaseLayer.ContractVendor.GetAllByContractID(model.ContractId);

            //Vendors PrimaryVendor, SecondaryVendors
            SaveVendorInformation(model.Vendors, false, contractVendors, model.ContractId);

            SaveVendorInformation(model.Contract3rdPartyVendors, true, contractVendors, model.ContractId);

            //Purchases
            SavePurchaseInformation(model);

            //Assets
            SaveAssetContractPaymentSchedule(model);

            //Licenses
            SaveSoftwareLicenseContractPaymentSchedule(model);

            //PaymentSchedules
            SaveContractPaymentSchedule(model);

            return model.ContractId;
        }

        /// <summary>
        /// Runs the stored procedure that updates licenses from the contract's inheritance rules.
        /// If any licenses were unlinked, their IDs are then passed as one formatted list to the
        /// special-use unlink procedure.
        /// </summary>
        private void UpdateLicenseWithInheritanceRules(ContractEditModel model)
        {
            Session.ExecuteProcedure("UpdateLicenseWithInheritanceRulesByContractID", model.ContractId);
            if (model.Licenses.Removed.Count() > 0)
            {
                Session.ExecuteProcedure("SoftwareLicenseContract_SpecialUse_Unlinked", MultiEditHelper.FormatListOfIDs(model.Licenses.Removed.ToArray()));
            }
        }

        /// <summary>
        /// Builds new ContractUseRight and ContractUseRightIBM objects from the model alone and
        /// saves both every time, whatever flags are set. A row is inserted when the contract is
        /// new or the model carries ID 0, and updated otherwise. Values for rights that are not
        /// granted stay at the new object's defaults.
        /// </summary>
        private void SaveAdditionalUseRightInformation(ContractPropertyAdapter propertyAdapter, ContractEditModel model, bool IsNew)
        {
            var contractUseRight = new ContractUseRight();
            var contractUseRightIBM = new ContractUseRightIBM();

            contractUseRight.ContractUseRightID = model.UseRights.ContractUseRightID;
            contractUseRightIBM.ContractUseRightIBMID = model.UseRights.ContractUseRightIBMID;

            if (model.UseRights.IsLicenseConsumptionRulesGranted || model.UseRights.IsLicenseMobilityGranted)
            {
                if (model.UseRights.IsLicenseConsumptionRulesGranted)
                {
                    if (model.UseRights.IncludeUsersWith == 1)
                    {
                        contractUseRight.VirtualApplicationAccessMaximumUsagePeriodDevice = model.UseRights.ReportedUsagePeriod;
                    }
                    else
                    {
                        contractUseRight.VirtualApplicationAccessMaximumUsagePeriodDeviceNullable = null;
                    }
                    if (model.UseRights.IncludeUsersWithForUser == 1)
                    {
                        contractUseRight.VirtualApplicationAccessMaximumUsagePeriodUser = model.UseRights.ReportedUsagePeriodForUser;
                    }
                    else
                    {
                        contractUseRight.VirtualApplicationAccessMaximumUsagePeriodUserNullable = null;
                    }
                    contractUseRight.AlwaysInstalled = model.UseRights.AlwaysInstalled_ComputerOrUser;
                    // Turning off entitlement consumption clears the roaming flag and both usage
                    // periods, overriding the include-users choices above. Example:
                    // IncludeUsersWith 1 with a period of 30 but
                    // AccessToLicenseConsumesEntitlements false saves a null device period.
                    if (!model.UseRights.AccessToLicenseConsumesEntitlements)
                    {
                        contractUseRight.AllowExternalRoamingUseNullable = null;
                        contractUseRight.VirtualApplicationAccessMaximumUsagePeriodDeviceNullable = null;
                        contractUseRight.VirtualApplicationAccessMaximumUsagePeriodUserNullable = null;
                    }
                    else if (model.UseRights.RuleForVirtualApplications == 1)
                    {
                        contractUseRight.AllowExternalRoamingUse = true;
                    }
                    else
                    {
                        contractUseRight.AllowExternalRoamingUse = false;
                    }
                }

                if (model.UseRights.IsLicenseMobilityGranted)
                {
                    contractUseRight.ReassignmentTimeLimitAppliesDevice = model.UseRights.ReassignedToAnotherDevice;
                    contractUseRight.ReassignmentTimeLimitAppliesUser = model.UseRights.ReassignedToEndUser;
                    contractUseRight.ReassignmentTimeLimitDevice = model.UseRights.MinimumDaysBeforeReassignmentToAnotherDevice;
                    contractUseRight.ReassignmentTimeLimitUser = model.UseRights.MinimumDaysBeforeReassignmentToEndUser;
                    contractUseRight.LicenseMobilityApplies = model.UseRights.EligibleForUseWithCloudServiceProvider;
                    contractUseRight.ThirdPartyAccessAllowed = model.UseRights.ThirdPartyUsersMayUseLinkedApplications;
                    contractUseRight.NumberOfProcessorsPerOSE = model.UseRights.MaximumVirtualProcessorPerLicense;
                    contractUseRight.TotalNumberOfCoresPerVMPerLicense = model.UseRights.MaximumVirtualCoresPerInstance;
                    contractUseRight.NumberOfCoresPerSocket = model.UseRights.NumberOfCoresPerSocketLicense;
                    contractUseRightIBM.PVULimitApplies = model.UseRights.PVULimitApplies;
                    contractUseRightIBM.PVULimit = model.UseRights.PVULimitApplies ? model.UseRights.PVUEntitlementLimit : 0;
                }
            }

            if (model.UseRights.IsRightOnProcessorLimitsGranted)
            {
                // A count of 0 or less is stored as null, which the load side reads as not
                // consuming one license per processor.
                contractUseRight.NumberOfAllowedProcessorsPerHostNullable = model.UseRights.NumberOfProcessors <= 0 ? (int?)null : model.UseRights.NumberOfProcessors;
                contractUseRight.MinimumNumberOfProcessors = model.UseRights.MinimumProcessors;
            }

            if (model.UseRights.IsRightOnVirtualMachinesAndHostsGranted)
            {
                contractUseRight.AllowIBMPVUSubCapacityFromNonILMT = model.UseRights.AllowIBMPVUSubCapacityFromNonILMT;
                contractUseRight.MinimumNumberOfLicensesPerVM = model.UseRights.MinimumCoreLicensePerVm;
            }
            contractUseRight.ContractID = model.ContractId;
            contractUseRightIBM.ContractID = model.ContractId;
            contractUseRight.ModifyState = (IsNew || contractUseRight.ContractUseRightID == 0) ? DatabaseObject.ModifyStates.New : DatabaseObject.ModifyStates.Changed;
            contractUseRightIBM.ModifyState = (IsNew || contractUseRightIBM.ContractUseRightIBMID == 0) ? DatabaseObject.ModifyStates.New : DatabaseObject.ModifyStates.Changed;
            DatabaseLayer.ContractUseRight.Save(contractUseRight);
            DatabaseLayer.ContractUseRightIBM.Save(contractUseRightIBM);
        }

        /// <summary>
        /// Applies the document change set to the saved contract through DocumentCommonHelper,
        /// using the ID just returned by Save.
        /// </summary>
        private void UpdateDocuments(int ContractId, ContractEditModel model)
        {
            DocumentCommonHelper commonHelper = new DocumentCommonHelper(DatabaseLayer);
            commonHelper.UpdateDocuments(model.DocumentChanges, DocumentOwnerObjectType.Contract, ContractId);
        }

        /// <summary>
        /// Runs only when the model has purchase changes. For each valid removed asset ID, it
        /// removes that asset's payment schedule entries for this contract.
        /// </summary>
        private void SaveAssetContractPaymentSchedule(ContractEditModel model)
        {
            if (!model.Purchases.HasChanges())
                return;

            foreach (var id in model.Assets.Removed)
            {
                if (IsValidId(id))
                {
                    DatabaseLayer.Procedures.AssetContractPaymentScheduleRemoveByAssetIDContractID(id, model.ContractId);
                }
            }
        }

        /// <summary>
        /// Same pattern for removed licenses: runs only with purchase changes and skips IDs that
        /// fail IsValidId.
        /// </summary>
        private void SaveSoftwareLicenseContractPaymentSchedule(ContractEditModel model)
        {
            if (!model.Purchases.HasChanges())
                return;

            foreach (var id in model.Licenses.Removed)
            {
                if (IsValidId(id))
                {
                    DatabaseLayer.Procedures.SoftwareLicenseContractPaymentScheduleRemoveBySoftwareLicenseIDContractID(id, model.ContractId);
                }
            }
        }

        /// <summary>
        /// Deletes every removed payment schedule in a single procedure call.
        /// </summary>
        private void SaveContractPaymentSchedule(ContractEditModel model)
        {
            if (!model.PaymentSchedules.HasChanges())
                return;

            DatabaseLayer.Procedures.PaymentScheduleDeleteByManyPaymentScheduleID(model.PaymentSchedules.Removed.ToArray());
        }

        /// <summary>
        /// Links added purchase entries to the contract and unlinks removed ones. Each set is
        /// passed as a map from entry ID to contract ID; invalid IDs are dropped, and duplicates
        /// collapse into one entry through the dictionary indexer.
        /// </summary>
        private void SavePurchaseInformation(ContractEditModel model)
        {
            if (!model.Purchases.HasChanges())
                return;

            var addedIds = new Dictionary<int, int>();
            foreach (var addId in model.Purchases.Added)
            {
                if (IsValidId(addId))
                {
                    addedIds[addId] = model.ContractId;
                }
            }

            var removedIds = new Dictionary<int, int>();
            foreach (var removedId in model.Purchases.Removed)
            {
                if (IsValidId(removedId))
                {
                    removedIds[removedId] = model.ContractId;
                }
            }

            DatabaseLayer.Procedures.PurchaseOrderDetailUpdateContract(addedIds);
            DatabaseLayer.Procedures.PurchaseOrderDetailRemoveContract(removedIds);
        }

        /// <summary>
        /// Turns vendor ID changes into ContractVendor rows for one kind of vendor, primary or
        /// secondary versus third party. An added vendor that already has a mapping with the same
        /// ThirdParty flag is skipped. A removed vendor gets a removal row, carrying only its
        /// mapping ID and state, only when such a mapping exists. SaveAll is called even when the
        /// collection is empty.
        /// </summary>
        private void SaveVendorInformation(ListChanges<int> vendorChangeList, bool isThirdParty, ContractVendorCollection existingContractVendors, int contractId)
        {
            if (!vendorChangeList.HasChanges())
                return;

            var toSaveCollection = new ContractVendorCollection();

            foreach (var vendorId in vendorChangeList.Added)
            {
                var existingMapping =
                    existingContractVendors.Where(a => a.VendorID == vendorId && a.ThirdParty == isThirdParty)
                        .FirstOrDefault();
                if (existingMapping == null || !IsValidId(existingMapping.ContractVendorID))
                {
                    var mapping = new ContractVendor
                    {
                        ContractVendorID = 0,
                        ContractID = contractId,
                        VendorID = vendorId,
                        ThirdParty = isThirdParty,
                        ModifyState = GalveTix.Database.API.DatabaseObject.ModifyStates.New
                    };

                    toSaveCollection.Add(mapping);
                }
            }

            foreach (var vendorId in vendorChangeList.Removed)
            {
                var existingMapping = existingContractVendors.Where(a => a.VendorID == vendorId && a.ThirdParty == isThirdParty).FirstOrDefault();
                if (existingMapping != null && IsValidId(existingMapping.ContractVendorID))
                {
                    var mapping = new ContractVendor
                    {
                        ContractVendorID = existingMapping.ContractVendorID,
                        ModifyState = GalveTix.Database.API.DatabaseObject.ModifyStates.Removed
                    };

                    toSaveCollection.Add(mapping);
                }
            }

            DatabaseLayer.ContractVendor.SaveAll(toSaveCollection);
        }

        /// <summary>
        /// Single-key deletion is rejected; this class deletes only through Delete with a set of
        /// contract IDs.
        /// </summary>
        protected override void DeleteCore(int key)
        {
            throw new NotSupportedException();
        }
        /// <summary>
        /// Deletes the contracts through ContractPersistence, then removes ContractUseRight objects
        /// by key with the same IDs. contractIds is enumerated twice, so it must be a sequence that
        /// can be read again.
        /// </summary>
        public void Delete(IEnumerable<int> contractIds)
        {
            ContractPersistence contractPersistence = new ContractPersistence(DatabaseLayer);
            contractPersistence.DeleteAll(contractIds.ToArray());
            Session.DeleteObjectsByKey(typeof(ContractUseRight), contractIds);
        }

        #endregion

        #region Overrides of DynamicPersistenceStrategy<ContractEditModel>

        /// <summary>
        /// Rebuilds the option lists for contract type and status while keeping the selected keys,
        /// so ContractType and Status must already be non-null. Status entries are built from each
        /// stored status's ID, resource name and default text, in database order, whereas the type
        /// list is sorted by display name.
        /// </summary>
        protected override void RefreshModelCore(ContractEditModel model)
        {
            var types = GetContractTypes();
            model.ContractType = new StringWithKey<int>(model.ContractType.Key, types);

            var listOriginal = DatabaseLayer.ContractStatus.GetAll();
            var listNew = new NameIDInfoI18NCollection();
            foreach (GalveTix.Compliance.Database.API.ContractStatus item in listOriginal)
            {
                listNew.Add(new NameIDInfoI18N(item.ContractStatusID, item.ResourceName, item.DefaultValue));
            }

            model.Status = new StringWithKey<int>(model.Status.Key, listNew);
        }

        #endregion
    }
}
