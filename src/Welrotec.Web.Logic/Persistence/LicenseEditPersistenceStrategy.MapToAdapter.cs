/*
 * MapToAdapter copies a posted LicenseEditModel onto a LicensePropertyAdapter field by field.
 * Along the way it applies defaults and turns UI choices such as radio values, combo keys and
 * group ids into the adapter's shapes. Some fields are written only for certain license type
 * values or options, so in every other case the adapter keeps what it loaded.
 * MapLicenseConsumptionRules then sets the virtual application usage period and the external
 * roaming flag from the report visibility and the consumption options. UpdateExemptionByDeviceRole
 * runs after the license is saved. It uses SetExemptionRole to compare each posted exemption role
 * with the stored rows and saves the resulting inserts, changes and deletes in one collection.
 */
using Welrotec.Web.Core.Models;
using Welrotec.Web.Data.ViewModels;
using GalveTix.Compliance.Database.API;
using GalveTix.Compliance.Logic.Core.API;
using GalveTix.Compliance.Common;
using GalveTix.Database.API;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Welrotec.Web.Logic.Persistence
{
    public partial class LicenseEditPersistenceStrategy : DynamicPersistenceStrategy<LicenseEditModel>
    {
        /// <summary>
        /// Called from CreateCore and DoSave, and for each license inside the multi-edit save
        /// callback. Most assignments overwrite the adapter, but the guarded ones (license key,
        /// adjusted consumption, end-of-life reason, compliance status, OS restriction, chargeback
        /// period) leave the loaded value alone when their condition fails.
        /// </summary>
        protected virtual void MapToAdapter(LicenseEditModel model, LicensePropertyAdapter adapter)
        {
            // The rate thunk is fetched once here and used for both the resale and chargeback
            // prices.
            var currencyRateThunk = m_systemSettings.GetDefaultCurrencyRateThunk();

            adapter.CopyEditionAndVersion = model.CopyVersionEdition;

            // A null name is stored as an empty string, so the adapter never gets a null name.
            adapter.LicenseName = (model.Name ?? "");

            adapter.LicenseVersion = model.Version;
            adapter.LicenseEdition = model.Edition;
            adapter.DurationID = model.Duration.Key;
            adapter.License.PublisherIDNullable = model.PublisherID;
            adapter.LicensePurchaseTypeID = model.PurchasedAs.Key;

            //the expiry date is not required and it should be save if provided.
            adapter.ExpiryDate = model.ExpiryDate;
            adapter.LicenseStatusID = model.LifeCycle.Key;
            adapter.Comments = model.Notes;
            adapter.TrueUp = model.Compliance.EntitlementConsumptionSection.SubjectToTrueUp;
            adapter.UnlimitedConsumption = model.Compliance.EntitlementConsumptionSection.UnlimitedConsumption;
            adapter.ManuallySetComplianceStatus = model.ManuallySetComplianceStatus;
            adapter.SerialNumber = model.SerialNumber;
            // A RuleTypeID of 0 counts as unset and falls back to the UnknownProvider key type.
            adapter.LicenseKeyTypeID = model.RuleTypeID != 0 ? model.RuleTypeID : (int)LicensingKeys.SoftwareLicenseKeyType.UnknownProvider;
            // The key is copied only for the Activation rule type. For other types the adapter
            // keeps its loaded key, and UpdateLicenseKeys may clear it later, before the save.
            if (model.RuleTypeID == (int)LicensingKeys.SoftwareLicenseKeyType.Activation)
            {
                adapter.LicenseKey = model.LicenseKey;
            }

            // Adjusted consumption is written only for these license type values. For any other
            // type the adapter's existing value stays.
            if (model.LicenseTypeID == 29 ||
                model.LicenseType == 23 ||
                model.LicenseType == 27 ||
                model.LicenseType == 28)
                adapter.AdjustedConsumption = model.Compliance.EntitlementConsumptionSection.AdjustedConsumption;

            // A missing metric ID and a session lookup that returns null both end in an empty
            // SoftwareLicenseMetricInfo, so the property is never null.
            adapter.SoftwareLicenseMetric = model.SoftwareLicenseMetricID.HasValue
                ? Session.GetObjectByKey<SoftwareLicenseMetricInfo>(model.SoftwareLicenseMetricID.Value) ??
                  new SoftwareLicenseMetricInfo()
                : new SoftwareLicenseMetricInfo();

            adapter.AutoSynchronized = model.AutoSynchronized;

            // Consumed resource units are mapped only for license type 31.
            if (model.LicenseTypeID == 31)
                adapter.ResourceUnitsConsumed = model.ResourcesConsumed;

            adapter.License.SoftwareLicenseTierTypeIDNullable = GetProperty(model.TierType, (int?)null); //Hardware Entitlement properties at processor rule set level.
            adapter.TierCode = model.TierCode; //Hardware Entitlement properties at processor rule set level.
            adapter.Processors = model.ProcessorsLimit; //Hardware Entitlement properties at processor rule set level.
            adapter.Cores = model.CoresLimit; //Hardware Entitlement properties at processor rule set level.
            adapter.License.OracleLegacyLicenseTypeIDNullable = GetProperty(model.LegacyType, (int?)null); //Hardware Entitlement properties at processor rule set level.
            adapter.License.NumberOfSockets = model.MaximumSockets; //Hardware Entitlement properties at processor rule set level.
            adapter.License.MinimumNumberOfUsers = model.MinimumUsers; //Hardware Entitlement properties at processor rule set level.
            adapter.License.MinimumNumberOfUsersMultipliedByProcessors = model.ApplyUserLimitPerCore; //Hardware Entitlement properties at processor rule set level.
            adapter.License.MinimumNumberOfProcessors = model.MinimumProcessors; //Hardware Entitlement properties at processor rule set level.
            adapter.LicenseTypeID = model.LicenseTypeID;

            adapter.RetirementDate = model.RetirementDate;
            if (model.RetirementReason != 0) //protects when the user does not set any value in the combo box which will break the foreign key.
            {
                adapter.EndOfLifeReasonID = model.RetirementReason;
            }

            adapter.LicensesPurchased = model.Compliance.EntitlementConsumptionSection.ExtraEntitlements;
            // The compliance status is written only when one is selected with a positive key. A
            // null status or key 0 keeps the adapter's current status.
            if (model.Compliance.ComplianceSection.ComplianceStatus != null && model.Compliance.ComplianceSection.ComplianceStatus.Key > 0)
                adapter.SoftwareLicenseComplianceStatusID = model.Compliance.ComplianceSection.ComplianceStatus.Key;
            // A null peak consumption is stored as 0.
            adapter.PeakConsumed = model.Compliance.ConsumptionDetailSection.PeakConsumption ?? 0;

            // The maintenance-expiry flag is taken only when the model says the option is shown.
            if (model.ShowAllowMaintenanceToExpire)
            {
                adapter.AllowMaintenanceToExpire = model.Compliance.ConsumptionDetailSection.AllowMaintenanceToExpire;
            }

            // Only the ID and description are carried over. With no ID the rule set is set to
            // null, which clears it.
            adapter.SoftwareLicensePointsRuleSet = model.PointsRuleSetID.HasValue
                ? new SoftwareLicensePointsRuleSet
                {
                    Description = model.PointsRuleSet,
                    SoftwareLicensePointsRuleSetID = model.PointsRuleSetID.Value
                }
                : null;


            // A single radio value becomes two booleans: 1 sets work laptop, 2 sets at home, and
            // any other value sets neither.
            adapter.SecondUsageWorkLaptop = model.UseRights.RightOfSecondUse == 1;
            adapter.SecondUsageAtHome = model.UseRights.RightOfSecondUse == 2;
            adapter.InheritRightsOfSecondUseFromContract = new InheritFromContract(model.UseRights.SecondUsageInheritFromContract, model.UseRights.SecondUsageInheritFromContractID);
            adapter.ExemptCALs = model.UseRights.ExemptCALs;


            adapter.InheritRightsOfMultipleUseFromContract = new InheritFromContract(model.UseRights.MultiUseInheritFromContract, model.UseRights.MultiUseInheritFromContractID);
            // RightOfMultipleUse encoding: 0 gives checked with limit 1, 1 gives unchecked with no
            // limit, and any other value gives checked with MaximumInstallations. For example, 2
            // with MaximumInstallations 5 gives checked and 5.
            var numericManyUsage = new CheckboxNumeric
            {
                CheckedValue = model.UseRights.RightOfMultipleUse != 1,
                NumericValue = model.UseRights.RightOfMultipleUse == 0 ? 1 : (model.UseRights.RightOfMultipleUse == 1 ? (int?)null : model.UseRights.MaximumInstallations)
            };

            // The same limit goes to either the user or the device installation limit, depending
            // on IsUserLicenseType. The other limit is not touched.
            if (IsUserLicenseType(model.LicenseTypeID))
            {
                adapter.LimitUserInstallation = numericManyUsage;
            }
            else
            {
                adapter.LimitDeviceInstallation = numericManyUsage;
            }

            adapter.InheritLicenseConsumptionFromContract = new InheritFromContract(model.UseRights.InheritLicenseConsumptionFromContract, model.UseRights.InheritLicenseConsumptionFromContractID);

            MapLicenseConsumptionRules(adapter, model);

            adapter.InheritLicensingOnVMHostsFromContract = new InheritFromContract(model.UseRights.CoverInstallsOnVMInheritFromContract, model.UseRights.CoverInstallsOnVMInheritFromContractID);

            // This is true only when all three hold: license type 25, the HostOs location option
            // and the model flag.
            adapter.AllowIBMPVUSubCapacityFromNonILMT = model.LicenseTypeID == 25 &&
                                                      model.UseRights.RightsOnVirtualMachinesAndHosts == (int)LicensingKeys.LicenseLocationOption.HostOs &&
                                                      model.UseRights.AllowIBMPVUSubCapacityFromNonILMT;

            // A null location option means installs on virtual machines are not covered. Any
            // non-null option other than PhysicalOnly covers them.
            adapter.License.CoverInstallsOnVirtualMachines = model.UseRights.RightsOnVirtualMachinesAndHosts.HasValue &&
                                                             model.UseRights.RightsOnVirtualMachinesAndHosts != (int)LicensingKeys.LicenseLocationOption.PhysicalOnly;

            // For license type 22 with the VM option, the checkbox follows
            // LimitNumberOfVirtualInstalls and the count defaults to 2 when VmPerLicense is null.
            // Every other case is checked only for LimitedVirtualMachines, using
            // MaximumVmPerLicense as the count.
            if (model.LicenseTypeID == 22 &&
                model.UseRights.RightsOnVirtualMachinesAndHosts == (int)LicensingKeys.LicenseLocationOption.VM)
            {
                adapter.LimitVirtualizationInstallation = new CheckboxNumeric
                {
                    CheckedValue = model.UseRights.LimitNumberOfVirtualInstalls,
                    NumericValue = model.UseRights.VmPerLicense ?? 2
                };
            }
            else
            {
                adapter.LimitVirtualizationInstallation = new CheckboxNumeric
                {
                    CheckedValue = model.UseRights.RightsOnVirtualMachinesAndHosts == (int)LicensingKeys.LicenseLocationOption.LimitedVirtualMachines,
                    NumericValue = model.UseRights.RightsOnVirtualMachinesAndHosts == (int)LicensingKeys.LicenseLocationOption.LimitedVirtualMachines
                        ? model.UseRights.MaximumVmPerLicense
                        : null
                };
            }

            // License type 41 always uses host processor information. Other types use it only when
            // the location option is Host.
            if (model.LicenseTypeID == 41)
            {
                adapter.License.UseHostProcessorInformation = true;
            }
            else
            {
                adapter.License.UseHostProcessorInformation = model.UseRights.RightsOnVirtualMachinesAndHosts ==
                                                          (int)LicensingKeys.LicenseLocationOption.Host;
            }

            adapter.License.LimitVirtualInstallsIncludesHost = model.UseRights.CountIncludeInstallationOnHostOs;

            //Default to 0
            adapter.MinimumNumberOfLicensesPerVM = model.UseRights.MinimumCoreLicensePerVm ?? 0;

            adapter.UseRightIBM.PVULimitApplies = model.UseRights.PVULimitApplies;
            adapter.UseRightIBM.PVULimit = model.UseRights.PVUEntitlementLimit.GetValueOrDefault(); //Default back to 0 when the PVU entitlement limit has no value.
            adapter.InheritProcessorLimitsFromContract = new InheritFromContract(model.UseRights.InheritProcessorLimitsFromContract, model.UseRights.InheritProcessorLimitsFromContractID);
            // The processors-per-host value is kept only when it is positive. Null, 0 or a
            // negative value are stored as null; for example, 0 becomes null and 4 stays 4.
            adapter.License.NumberOfAllowedProcessorsPerHostNullable = (model.UseRights.NumberOfProcessors ?? 0) > 0 ? model.UseRights.NumberOfProcessors : null;
            // This runs after the earlier MinimumNumberOfProcessors assignment from
            // model.MinimumProcessors, so the use-rights value wins, and null becomes 0.
            adapter.License.MinimumNumberOfProcessors = model.UseRights.MinimumProcessors.GetValueOrDefault();

            adapter.InheritLicenseMobilityFromContract = new InheritFromContract(model.UseRights.InheritLicenseMobilityFromContract, model.UseRights.InheritLicenseMobilityFromContractID);
            // The reassignment time limit applies when either reassignment option is chosen.
            adapter.UseRight.ReassignmentTimeLimitApplies = model.UseRights.ReassignedToAnotherDevice || model.UseRights.ReassignedToEndUser;
            adapter.UseRight.ReassignmentTimeLimit = model.UseRights.MinimumDaysBeforeReassignment.GetValueOrDefault();
            adapter.UseRight.LicenseMobilityApplies = model.UseRights.EligibleForUseWithCloudServiceProvider;
            adapter.UseRight.NumberOfProcessorsPerOSE = model.UseRights.MaximumVirtualProcessorPerLicense.GetValueOrDefault();
            adapter.UseRight.TotalNumberOfCoresPerVMPerLicense = model.UseRights.MaximumVirtualCoresPerInstance.GetValueOrDefault();
            adapter.UseRight.NumberOfCoresPerSocket = model.UseRights.NumberOfCoresPerSocketLicense.GetValueOrDefault();
            adapter.UseRight.ThirdPartyAccessAllowed = model.UseRights.ThirdPartyUsersMayUseLinkedApplications;
            adapter.UseRightsAutoUpdated = model.UseRights.UseRightsAutoUpdated;

            adapter.UseRight.CoverOnPremise = model.UseRights.HostedLocationOptions.OnPremises;
            adapter.UseRight.CoverAllCloudProviders = model.UseRights.HostedLocationOptions.AnyCloudServiceProviders;

            //set these values only for Tranfer full licesne type. Passed from client each time
            if (model.LicenseType == 41)
            {
                // A missing minimum cores per host falls back to m_minimumCoresPerHost (16), and a
                // missing minimum cores per processor falls back to 8.
                adapter.UseRight.MinimumCoresPerHost = !model.UseRights.MinimumCoresPerHost.HasValue ? m_minimumCoresPerHost : model.UseRights.MinimumCoresPerHost.GetValueOrDefault();
                //For some reason this is not set in the model
                adapter.UseRight.MinimumCoresPerProcessor = !model.UseRights.MinimumCoresPerProcessor.HasValue ? 8 : model.UseRights.MinimumCoresPerProcessor.GetValueOrDefault();
            }

            // The resale and chargeback prices use the rate thunk captured at the top. The
            // purchase price below fetches a new thunk from the settings.
            model.ResalePrice.SetCurrencyValue(adapter.ResalePrice, currencyRateThunk);

            adapter.EndOfLifeRecipient = model.Recipient;

            model.Amount.SetCurrencyValue(adapter.ChargeBackPrice, currencyRateThunk);

            if (model.Frequency != 0) //protects when the user does not set any value in the combo box which will break the foreign key.
            {
                adapter.ChargeBackPeriodTypeID = model.Frequency;
            }

            model.PurchasePrice.SetCurrencyValue(adapter.PurchasePrice, m_systemSettings.GetDefaultCurrencyRateThunk());

            // In multi-edit the user flag counts only when the model has the UserConsumption tag,
            // and the computer flag only with the DeviceConsumption tag. A single edit takes
            // either flag.
            if (adapter.IsMultiEdit)
            {
                // When dealing with multiedit Lics, user and devices, the settings should be assigned depending on consumption
                // This is a temporary solution
                adapter.AlwaysInstalled = (model.HasTag("UserConsumption") && model.UseRights.AlwaysInstalled_User) || (model.HasTag("DeviceConsumption") && model.UseRights.AlwaysInstalled_Computer);
            }
            else
            {
                adapter.AlwaysInstalled = model.UseRights.AlwaysInstalled_User || model.UseRights.AlwaysInstalled_Computer;
            }

            // A missing user multiplier defaults to 1, and missing additional user counts default
            // to 0.
            adapter.UserMultiplierInfrequent = model.InfrequentUser ?? 1;
            adapter.UserMultiplierExternal = model.ExternalUser ?? 1;
            adapter.AdditionalBulkUsersInfrequent = model.AdditionalInfrequentUsers ?? 0;
            adapter.AdditionalBulkUsersExternal = model.AdditionalExternalUsers ?? 0;
            adapter.AdditionalBulkUsersRegular = model.AdditionalNormalUsers ?? 0;

            adapter.AlternateNonInventoriedUsers = model.AlternateNonInventoriedUsers;

            // An OS restriction is written only when one is chosen. A null choice keeps the
            // adapter's current target OS.
            if (model.Restrict_OS != null)
            {
                adapter.TargetOperatingSystemTypeID = model.Restrict_OS.Key;
            }

            // Scope groups are rebuilt only when the restrictions changed, and are set to null
            // otherwise. Posted IDs that the session query does not find produce no entry.
            if (model.Restrictions.HasChanges())
            {
                adapter.ScopeGroups = new GroupExtendedCollection();
                var ids = model.Restrictions.GetAll();
                //pulling the list locally
                var groups = Session.Query<GroupEx>().Where(g => ids.Contains(g.GroupExID)).ToList();
                // A set of removed IDs lets each loaded group be checked quickly and flagged for
                // removal.
                var removed = new HashSet<string>(model.Restrictions.Removed);

                foreach (var grp in groups)
                {
                    var groupEx = new GroupExtended {GroupExID = grp.GroupExID};
                    if (removed.Contains(grp.GroupExID))
                        groupEx.Remove = true;
                    if (!groupEx.IsBusinessView)
                        adapter.ScopeGroups.Add(groupEx);
                }
            }
            else
            {
                adapter.ScopeGroups = null;
            }

            // Empty ownership or category IDs become GroupEx(-1) objects on these reference
            // properties. The License ID fields set below get null for the same empty input
            // instead.
            adapter.Location = !string.IsNullOrEmpty(model.Ownership.LocationGroupExID) ? new GroupEx {GroupExID = model.Ownership.LocationGroupExID} : new GroupEx(-1);
            adapter.Department = !string.IsNullOrEmpty(model.Ownership.CorporateUnitGroupExID) ? new GroupEx {GroupExID = model.Ownership.CorporateUnitGroupExID} : new GroupEx(-1);
            adapter.CostCenter = !string.IsNullOrEmpty(model.Ownership.CostCenterGroupExID) ? new GroupEx {GroupExID = model.Ownership.CostCenterGroupExID} : new GroupEx(-1);
            adapter.Category = !string.IsNullOrEmpty(model.CategoryGroupExID) ? new GroupEx {GroupExID = model.CategoryGroupExID} : new GroupEx(-1);

            #region New solution
            //Setting the parent directly to avoid unwanted coalescing
            adapter.License.LocationID = string.IsNullOrEmpty(model.Ownership.LocationGroupExID) ? null : model.Ownership.LocationGroupExID;
            adapter.License.BusinessUnitID = string.IsNullOrEmpty(model.Ownership.CorporateUnitGroupExID) ? null : model.Ownership.CorporateUnitGroupExID;
            adapter.License.CostCenterID = string.IsNullOrEmpty(model.Ownership.CostCenterGroupExID) ? null : model.Ownership.CostCenterGroupExID;
            adapter.License.CategoryID = string.IsNullOrEmpty(model.CategoryGroupExID) ? null : model.CategoryGroupExID;
            #endregion

            // With no manager ID the adapter gets a default UserInfo, not null.
            adapter.Manager = model.Ownership.ManagerUserID.HasValue ? new UserInfo(model.Ownership.ManagerUserID.Value) : new UserInfo();

            // The custom properties, the document child adapter and the group assignments are
            // mapped last, after all the scalar fields.
            MapToAdapterCustomProperties(model, adapter);

            FillLicenseDocuments(adapter, model);

            MapToAdapter_GroupAssignments(model, adapter);
        }

        /// <summary>
        /// Runs after the license save in DoSave, so SoftwareLicenseID is set. When stored rows
        /// exist, each posted role is matched to one by ID and passed to SetExemptionRole, and null
        /// results are skipped. When none exist, only selected roles are created. Everything is
        /// saved with one SaveAll call.
        /// </summary>
        private void UpdateExemptionByDeviceRole(LicenseEditModel model)
        {
            var existingExemptionRoles = DatabaseLayer.SoftwareLicenseExemptionRole.GetAllBySoftwareLicenseID(model.SoftwareLicenseID);
            var modifiedRoles = new SoftwareLicenseExemptionRoleCollection();

            if (existingExemptionRoles.Any())
            {
                foreach (var exemption in model.UseRights.ExemptionRoles)
                {
                    // A posted role with no matching stored row gets null here, so
                    // SetExemptionRole creates a row only if the role is selected.
                    var role = existingExemptionRoles.Where(er => er.SoftwareLicenseExemptionRoleID == exemption.LicenseExemptionRoleID).FirstOrDefault();
                    role = SetExemptionRole(exemption, role, model.SoftwareLicenseID);
                    if (role != null)
                        modifiedRoles.Add(role);
                }
            }
            else 
            {
                // Filtering on Selected first means SetExemptionRole always builds a new row here
                // and never returns null.
                modifiedRoles.AddRange(model.UseRights.ExemptionRoles.Where(r => r.Selected).Select(r => SetExemptionRole(r, null, model.SoftwareLicenseID)).ToList());
            }
            DatabaseLayer.SoftwareLicenseExemptionRole.SaveAll(modifiedRoles);
        }

        private SoftwareLicenseExemptionRole SetExemptionRole(LicenseExemptionByDeviceRole newExemptionRole,
            SoftwareLicenseExemptionRole existingExemptionRole, int softwareLicenseID)
        {
            SoftwareLicenseExemptionRole modifiedExemptionRole = null;
            // The Unlimited option stores a null limit whatever number was entered; for example,
            // Unlimited with 5 gives null. Any other option stores ExemptionLimit.
            var exemptionLimit = (newExemptionRole.ExemptionLimitOptions != ExemptionLimitOption.Unlimited) ? (int?)newExemptionRole.ExemptionLimit : null;

            // An unselected role with no stored row leaves the result null, and the caller skips
            // it.
            if (existingExemptionRole == null && newExemptionRole.Selected)
            {
                modifiedExemptionRole = new SoftwareLicenseExemptionRole(softwareLicenseID,
                    newExemptionRole.ComplianceComputerRoleID) 
                    {
                        ExemptionLimitNullable = exemptionLimit
                    };
            }
            else
            {
                modifiedExemptionRole = existingExemptionRole;
            }
            // For a stored row, deselecting marks it for delete, and a changed limit or role marks
            // it modified. An unchanged row is returned as loaded and still added to the save
            // collection.
            if (existingExemptionRole != null)
            {
                if (!newExemptionRole.Selected)
                {
                    modifiedExemptionRole.ModifyState = DatabaseObject.ModifyStates.Delete;
                }
                else if ((existingExemptionRole.ExemptionLimitNullable != exemptionLimit) ||
                         (existingExemptionRole.ExemptionRoleID != newExemptionRole.ComplianceComputerRoleID))
                {
                    modifiedExemptionRole.ModifyState = DatabaseObject.ModifyStates.Modified;
                    modifiedExemptionRole.ExemptionRoleID = newExemptionRole.ComplianceComputerRoleID;
                    modifiedExemptionRole.ExemptionLimitNullable = exemptionLimit;
                }
            }
            return modifiedExemptionRole;
        }

        /// <summary>
        /// Do the updates for extra data added for application license terms
        /// </summary>
        protected virtual void MapLicenseConsumptionRules(LicensePropertyAdapter adapter, LicenseEditModel model)
        {
            // When neither the user nor the device report is shown, the usage period is cleared,
            // roaming is set to false and nothing else is checked.
            if (!model.ShowUserLicenseDetailReport() && !model.ShowDeviceLicenseReport())
            {
                adapter.VirtualApplicationAccessMaximumUsagePeriod = null;
                adapter.AllowExternalRoamingUse = false;
                return;
            }

            // This sets the default usage period from IncludeUsersWith; later branches may
            // overwrite it or keep it.
            if (model.UseRights.IncludeUsersWith == 1)
            {
                adapter.VirtualApplicationAccessMaximumUsagePeriod = model.UseRights.ReportedUsagePeriod;
            }
            else
            {
                adapter.VirtualApplicationAccessMaximumUsagePeriod = null;
            }

            // License types 39 and 40 set only the usage period and return, leaving the roaming
            // flag as loaded.
            if (model.LicenseTypeID == 39 || model.LicenseTypeID == 40)
            {
                if (model.UseRights.IncludeUsersWith == 1)
                {
                    adapter.VirtualApplicationAccessMaximumUsagePeriod = model.UseRights.ReportedUsagePeriod;
                    return;
                }
                adapter.VirtualApplicationAccessMaximumUsagePeriod = null;
                return;
            }

            // License type 42 always copies the reported usage period, whatever IncludeUsersWith
            // is, and leaves roaming untouched.
            if (model.LicenseTypeID == 42)
            {
                adapter.VirtualApplicationAccessMaximumUsagePeriod = model.UseRights.ReportedUsagePeriod;
                return;
            }

            // General rule for all other combinations
            if (!model.UseRights.AccessToComputerLicenseConsumesEntitlements && !model.UseRights.AccessToUserLicenseConsumesEntitlements)
            {
                // When neither access option consumes entitlements, roaming is set to null rather
                // than false, and the usage period is cleared.
                adapter.AllowExternalRoamingUse = null;
                adapter.VirtualApplicationAccessMaximumUsagePeriod = null;
                return;
            }

            // Device consumption with the device report shown sets roaming to true only when
            // RuleForVirtualApplications is 1. The usage period keeps the value set above.
            if (model.UseRights.AccessToComputerLicenseConsumesEntitlements && model.ShowDeviceLicenseReport())
            {
                if (model.UseRights.RuleForVirtualApplications == 1)
                {
                    adapter.AllowExternalRoamingUse = true;
                    return;
                }
                adapter.AllowExternalRoamingUse = false;
                return;
            }

            // User consumption with the user report shown turns roaming off and keeps the usage
            // period set above.
            if (model.UseRights.AccessToUserLicenseConsumesEntitlements && model.ShowUserLicenseDetailReport())
            {
                adapter.AllowExternalRoamingUse = false;
                return;
            }

            // Reached when the consuming side's report is hidden, for example computer consumption
            // with only the user report shown. Both values are then cleared.
            adapter.VirtualApplicationAccessMaximumUsagePeriod = null;
            adapter.AllowExternalRoamingUse = false;
        }
    }
}
