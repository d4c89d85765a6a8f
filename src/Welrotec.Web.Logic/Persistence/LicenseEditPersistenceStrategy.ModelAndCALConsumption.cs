/*
 * Saves edits to a license's CAL consumption for users and for devices, and fills the license edit
 * model from a LicensePropertyAdapter. Each of the two update methods runs only when its
 * consumption grid reports changes. It opens one transaction on Session and walks every row in the
 * grid. For each row it works out the target IDs and looks up any existing allocation, then
 * creates, updates or removes it before committing. Both methods use
 * UpdateCAL_AllocatedPoint_ExemptionReason to set the allocated count and the exemption reason.
 * MapToModel copies adapter values, runs a few lookups and hands off to further mapping helpers;
 * the two query helpers repoint Session at a table-valued function before querying it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using DevExpress.Xpo;
using Welrotec.Web.Core;
using Welrotec.Web.Core.Models;
using Welrotec.Web.Data;
using Welrotec.Web.Data.ViewModels;
using Welrotec.Web.Logic.Helpers;
using Welrotec.Web.Logic.Services.EnterpriseGroups;
using Welrotec.Web.Logic.Services.Operators;
using Welrotec.Web.Logic.Services.SystemSettings;
using GalveTix.Compliance.Database.API;
using GalveTix.Compliance.Logic.Core.API;
using GalveTix.Database.API;
using Welrotec.Web.Data.ViewModels.Licenses;
using Welrotec.Web.Data.ViewModels.Licenses.PVU;

namespace Welrotec.Web.Logic.Persistence
{
    /// <summary>	A software license persistence strategy. </summary>
    public partial class LicenseEditPersistenceStrategy : DynamicPersistenceStrategy<Data.ViewModels.LicenseEditModel>
    {
        /// <summary>
        /// Apply the user level consumption
        /// </summary>
        protected virtual void UpdateCALUserConsumption(Data.ViewModels.LicenseEditModel model)
        {
            // Nothing is written when the user section is null or its grid reports no changes, so
            // an untouched grid costs no transaction.
            if (model.CALConsumptionUser != null && model.CALConsumptionUser.Consumption_Users.HasChanges())
            {
                // All saves and removals for this grid share one transaction, which is committed
                // only after the loop finishes.
                using (IDbTransaction dbTrans = Session.DoTransaction(IsolationLevel.Unspecified, false))
                {
                    // Every row is reconciled, not only changed ones, so unchanged rows are
                    // re-saved or removed by the same rules.
                    List<LicenseCALUserConsumptionEditModel> allUsers = model.CALConsumptionUser.Consumption_Users.GetAll().ToList();
                    // Compliance user IDs of newly added rows that are assigned (Assigned true or
                    // null) or carry an exemption reason above zero; such rows are always kept in
                    // the loop below.
                    var calUserAdded = new HashSet<int>(model.CALConsumptionUser.Consumption_Users.Added.Where(al => al.Assigned != false || al.SoftwareLicenseExemptionReasonID > 0).Select(al => al.ComplianceUserID));
                    foreach (LicenseCALUserConsumptionEditModel user in allUsers)
                    {
                        // Both IDs stay null unless parsed or copied below, and a null ID is
                        // passed through as null to the lookup and the allocation key.
                        int? complianceUserId = null;
                        int? accessingUserId = null;
                        if (!string.IsNullOrEmpty(user.UniqueID))
                        {
                            //Seperated by (-) as AU17-CU30(AU represents accessuserid,u represents complianceuserid)
                            string UniqueID = user.UniqueID;
                            // UniqueID must contain a hyphen, because Ids[1] is read without a
                            // length check.
                            string[] Ids = UniqueID.Split('-');
                            // For "AU17-CU30", accessingUserId becomes 17 and complianceUserId
                            // becomes 30. A suffix of "0" leaves that ID null, and a suffix that
                            // is not a number makes Convert.ToInt32 throw.
                            if (!string.IsNullOrEmpty(Ids[0]) && Ids[0].Length > 2 && Ids[0].Substring(0, 2) == "AU" && !string.IsNullOrEmpty(Ids[0].Substring(2)) && Ids[0].Substring(2) != "0")
                                accessingUserId = Convert.ToInt32(Ids[0].Substring(2));
                            if (!string.IsNullOrEmpty(Ids[1]) && Ids[1].Length > 2 && Ids[1].Substring(0, 2) == "CU" && !string.IsNullOrEmpty(Ids[1].Substring(2)) && Ids[1].Substring(2) != "0")
                                complianceUserId = Convert.ToInt32(Ids[1].Substring(2));
                        }
                        else
                            if (user.ComplianceUserID != 0) complianceUserId = user.ComplianceUserID;


                        // Looks up the existing allocation for this license by whichever of the
                        // two IDs is set; a null result means none exists.
                        var allocation = DatabaseLayer.Procedures.GetSoftwareLicenseAllocationByComplianceUserIDOrAccessingUserID(model.SoftwareLicenseID, complianceUserId, accessingUserId);
                        // True only for a newly added row that passed the filter above.
                        var alreadyExisted = complianceUserId != null && calUserAdded.Contains(complianceUserId.Value);
                        var existing = allocation != null;
                        // A row is kept when it was newly added, when Assigned is true, or when
                        // Assigned is null and an allocation exists. It is also kept when no
                        // allocation exists and NumberAllocated is above zero, even if Assigned is
                        // false. Example: existing allocation, Assigned false and not newly added
                        // gives false, so the allocation is removed.
                        var shouldBeBring = alreadyExisted || (user.Assigned ?? existing) || (!existing && user.NumberAllocated > 0);
                        // Only the three cases handled below act; a row with no allocation that
                        // should not be kept is left alone.
                        if (!existing && shouldBeBring)
                        {
                            // User allocations are keyed on the compliance user and accessing user
                            // positions, with the computer position null.
                            allocation = new SoftwareLicenseAllocation(model.SoftwareLicenseID, null, complianceUserId, null, null, null, accessingUserId);
                            // Sets the exemption reason and count, defaulting a null count to 1.
                            UpdateCAL_AllocatedPoint_ExemptionReason(allocation, user.NumberAllocated, user.SoftwareLicenseExemptionReasonID);
                            allocation.NumberUsed = 0;
                            // Status 1 is used when the row supplies none.
                            allocation.SoftwareLicenseAllocationStatusID = user.SoftwareLicenseAllocationStatus ?? 1;
                            // A new allocation with status 4 and a non-zero count is saved as
                            // status 1. With status 4 and count 0 it is saved as status 4.
                            if (allocation.SoftwareLicenseAllocationStatusID == 4 && allocation.NumberAllocated != 0) allocation.SoftwareLicenseAllocationStatusID = 1;
                            DatabaseLayer.SoftwareLicenseAllocation.Save(allocation);
                        }
                        else if (existing && shouldBeBring)
                        {
                            // The count and exemption reason are rewritten only when either
                            // differs from the stored value.
                            if ((allocation.SoftwareLicenseExemptionReasonID != user.SoftwareLicenseExemptionReasonID)
                                || (allocation.NumberAllocated != user.NumberAllocated))
                                UpdateCAL_AllocatedPoint_ExemptionReason(allocation, user.NumberAllocated, user.SoftwareLicenseExemptionReasonID);

                            // The stored status is kept when the row supplies none.
                            if (user.SoftwareLicenseAllocationStatus != null && allocation.SoftwareLicenseAllocationStatusID != user.SoftwareLicenseAllocationStatus)
                                allocation.SoftwareLicenseAllocationStatusID = user.SoftwareLicenseAllocationStatus.Value;
                            // The allocation is moved to the parsed IDs through the nullable
                            // setters, so a null ID clears the stored one.
                            if (allocation.AccessingUserID != accessingUserId)
                                allocation.AccessingUserIDNullable = accessingUserId;

                            if (allocation.ComplianceUserID != complianceUserId)
                                allocation.ComplianceUserIDNullable = complianceUserId;

                            // An existing allocation whose status ends up as 4 is deleted instead
                            // of saved. It is deleted by the key built from the current IDs.
                            if (allocation.SoftwareLicenseAllocationStatusID == 4)
                                DatabaseLayer.SoftwareLicenseAllocation.RemoveByUniqueKey(model.SoftwareLicenseID, null, complianceUserId, null, null, null, accessingUserId);
                            else
                                DatabaseLayer.SoftwareLicenseAllocation.Save(allocation);
                        }
                        else if (existing && !shouldBeBring)
                        {
                            // The row was unassigned, so the allocation is deleted by the same key
                            // it would be saved under.
                            DatabaseLayer.SoftwareLicenseAllocation.RemoveByUniqueKey(model.SoftwareLicenseID, null, complianceUserId, null, null, null, accessingUserId);
                        }
                    }

                    // Commits all changes from the loop; an exception before this line leaves the
                    // commit unreached.
                    Session.ExplicitCommitTransaction();
                }
            }
        }

        /// <summary>
        /// Apply the device level consumption
        /// </summary>
        protected virtual void UpdateCALDeviceConsumption(Data.ViewModels.LicenseEditModel model)
        {
            // Same guard as the user method, applied to the device grid.
            if (model.CALConsumptionDevice != null && model.CALConsumptionDevice.Consumption_Device.HasChanges())
            {
                // One transaction covers all device rows and is committed after the loop.
                using (IDbTransaction dbTrans = Session.DoTransaction(IsolationLevel.Unspecified, false))
                {
                    // All device rows are reconciled, not only the changed ones.
                    List<LicenseCALDeviceConsumptionEditModel> allDevices = model.CALConsumptionDevice.Consumption_Device.GetAll().ToList();
                    // Computer IDs of newly added device rows that are assigned (Assigned true or
                    // null) or carry an exemption reason above zero.
                    var calDeviceAdded = new HashSet<int>(model.CALConsumptionDevice.Consumption_Device.Added.Where(al => al.Assigned != false || al.SoftwareLicenseExemptionReasonID > 0).Select(al => al.ComplianceComputerID));
                    // The loop variable holds a device row despite its name.
                    foreach (LicenseCALDeviceConsumptionEditModel user in allDevices)
                    {
                        int? complianceComputerId = null;
                        if (!string.IsNullOrEmpty(user.UniqueID))
                        {
                            //Seperated by (-), second part as CC30 (CC represents compliancecomputerid)
                            string UniqueID = user.UniqueID;
                            // Only the second hyphen-separated part is read, so UniqueID must
                            // contain a hyphen.
                            string[] Ids = UniqueID.Split('-');
                            // For "X-CC30", complianceComputerId becomes 30; "CC0" or a missing
                            // prefix leaves it null.
                            if (!string.IsNullOrEmpty(Ids[1]) && Ids[1].Length > 2 && Ids[1].Substring(0, 2) == "CC" && !string.IsNullOrEmpty(Ids[1].Substring(2)) && Ids[1].Substring(2) != "0")
                                complianceComputerId = Convert.ToInt32(Ids[1].Substring(2));
                        }
                        else
                            if (user.ComplianceComputerID != 0) complianceComputerId = user.ComplianceComputerID;

                        // Rows without a computer ID are skipped entirely, so no allocation is
                        // created or removed for them.
                        if (complianceComputerId.HasValue && (complianceComputerId != 0))
                        {
                            // Device allocations are keyed on the computer ID in the first key
                            // position, with every other position null.
                            var allocation = DatabaseLayer.SoftwareLicenseAllocation.GetByUniqueKey(model.SoftwareLicenseID, complianceComputerId, null, null, null, null, null);
                            var alreadyExisted = complianceComputerId != null && calDeviceAdded.Contains(complianceComputerId.Value);
                            var existing = allocation != null;
                            // Same keep rule as for users: kept when newly added, when Assigned is
                            // true, or when Assigned is null and an allocation exists, or when
                            // there is no allocation and the count is above zero.
                            var shouldBeBring = alreadyExisted || (user.Assigned ?? existing) || (!existing && user.NumberAllocated > 0);
                            if (!existing && shouldBeBring)
                            {
                                // Creates the allocation keyed on the computer only, with no usage
                                // yet.
                                allocation = new SoftwareLicenseAllocation(model.SoftwareLicenseID, complianceComputerId, null, null, null, null, null);
                                allocation.NumberUsed = 0;
                                UpdateCAL_AllocatedPoint_ExemptionReason(allocation, user.NumberAllocated, user.SoftwareLicenseExemptionReasonID);
                                allocation.SoftwareLicenseAllocationStatusID = user.SoftwareLicenseAllocationStatus ?? 1;
                                // Status 4 with a non-zero count is saved as 1, as in the user
                                // method.
                                if (allocation.SoftwareLicenseAllocationStatusID == 4 && allocation.NumberAllocated != 0) allocation.SoftwareLicenseAllocationStatusID = 1;
                                DatabaseLayer.SoftwareLicenseAllocation.Save(allocation);
                            }
                            else if (existing && shouldBeBring)
                            {
                                // The count and exemption reason are rewritten only when they
                                // differ from the stored allocation.
                                if ((allocation.SoftwareLicenseExemptionReasonID != user.SoftwareLicenseExemptionReasonID)
                                || (allocation.NumberAllocated != user.NumberAllocated))
                                    UpdateCAL_AllocatedPoint_ExemptionReason(allocation, user.NumberAllocated, user.SoftwareLicenseExemptionReasonID);

                                // The stored status is replaced only when the row supplies a
                                // different one.
                                if (user.SoftwareLicenseAllocationStatus != null && allocation.SoftwareLicenseAllocationStatusID != user.SoftwareLicenseAllocationStatus)
                                    allocation.SoftwareLicenseAllocationStatusID = user.SoftwareLicenseAllocationStatus ?? 1;

                                // Status 4 on an existing device allocation deletes it rather than
                                // saving it.
                                if (allocation.SoftwareLicenseAllocationStatusID == 4)
                                    DatabaseLayer.SoftwareLicenseAllocation.RemoveByUniqueKey(model.SoftwareLicenseID, complianceComputerId, null, null, null, null, null);
                                else
                                    DatabaseLayer.SoftwareLicenseAllocation.Save(allocation);
                            }
                            else if (existing && !shouldBeBring)
                            {
                                // The unassigned device's allocation is deleted by its computer
                                // key.
                                DatabaseLayer.SoftwareLicenseAllocation.RemoveByUniqueKey(model.SoftwareLicenseID, complianceComputerId, null, null, null, null, null);
                            }
                        }
                    }

                    // Commits every device change made in the loop together.
                    Session.ExplicitCommitTransaction();
                }
            }
        }

        /// <summary>
        /// Both update methods call this when creating an allocation or when the count or reason
        /// changed.
        /// </summary>
        private static void UpdateCAL_AllocatedPoint_ExemptionReason(SoftwareLicenseAllocation link, int? numberAllocated, int softwareLicenseExemptionReasonID)
        {
            // Reason IDs of zero or below are stored as null, so they clear any exemption.
            if (softwareLicenseExemptionReasonID > 0)
                link.SoftwareLicenseExemptionReasonIDNullable = softwareLicenseExemptionReasonID;
            else
                link.SoftwareLicenseExemptionReasonIDNullable = null;

            // A null count becomes 1; an explicit 0 is kept as 0.
            int defaultAllocated = 1;
            link.NumberAllocated = numberAllocated == null ? defaultAllocated : numberAllocated.Value;
        }

        /// <summary>
        /// Maps the adapter to model.
        /// </summary>
        /// <param name="adapter">The adapter.</param>
        /// <param name="model">The model.</param>
        protected virtual void MapToModel(LicensePropertyAdapter adapter, Data.ViewModels.LicenseEditModel model)
        {
            // The model is read-only for any access level other than ReadWrite.
            model.IsReadOnly = adapter.AccessAllowed != PropertyAdapterAccess.ReadWrite;

            model.SoftwareLicenseID = adapter.LicenseID;
            model.SoftwareLicenseTypeID = adapter.LicenseTypeID;
            // Both publisher fields are null when the adapter has no publisher; otherwise the ID
            // comes from the license record.
            model.Publisher = adapter.Publisher == null ? null : adapter.Publisher.VendorName;
            model.PublisherID = adapter.Publisher == null ? null : (int?)adapter.License.PublisherID;
            // The license type ID fills two model fields with the same value.
            model.LicenseTypeID = adapter.LicenseTypeID;
            model.LicenseType = adapter.LicenseTypeID;

            // The description and ID are filled when the rule set is loaded; when only the license
            // holds an ID, just the ID is filled.
            if (adapter.SoftwareLicensePointsRuleSet != null)
            {
                model.PointsRuleSet = adapter.SoftwareLicensePointsRuleSet.Description;
                model.PointsRuleSetID = adapter.SoftwareLicensePointsRuleSetID;
            }
            else if (adapter.SoftwareLicensePointsRuleSet == null && !adapter.License.IsSoftwareLicensePointsRuleSetIDNull)
            {
                model.PointsRuleSetID = adapter.SoftwareLicensePointsRuleSetID;
            }

            // fill general info
            model.CopyVersionEdition = adapter.CopyEditionAndVersion;
            model.Name = adapter.LicenseName;
            model.Version = adapter.LicenseVersion;
            model.Edition = adapter.LicenseEdition;
            model.ExpiryDate = adapter.ExpiryDate;
            model.Notes = adapter.Comments;
            model.ManuallySetComplianceStatus = adapter.ManuallySetComplianceStatus;

            //fill basic property
            model.SerialNumber = adapter.SerialNumber;
            model.RuleTypeID = adapter.LicenseKeyTypeID;
            model.RuleType = adapter.LicenseKeyTypeID;
            model.LicenseKey = adapter.LicenseKey;
            model.RetirementDate = adapter.RetirementDate;
            model.AutoSynchronized = adapter.AutoSynchronized;
            // A null resource count maps to 0, as do the other GetValueOrDefault reads below.
            model.ResourcesConsumed = adapter.ResourceUnitsConsumed.GetValueOrDefault();
            // The SAP type is resolved by its ID against the static lookup table for
            // SAPSoftwareLicenseType.
            model.SAPType = ModelMetadata_ValueRange.ByKey(m_staticLookup.Lookup(typeof(SAPSoftwareLicenseType)), adapter.SAPTypeID);
            model.MeasurementDate = adapter.MeasurementDate;

            //fill oracle property
            model.TierCode = adapter.TierCode;
            model.ProcessorsLimit = adapter.Processors.GetValueOrDefault();
            model.CoresLimit = adapter.Cores.GetValueOrDefault();
            model.MaximumSockets = adapter.License.NumberOfSockets;
            model.MinimumUsers = adapter.License.MinimumNumberOfUsers;
            model.ApplyUserLimitPerCore = adapter.License.MinimumNumberOfUsersMultipliedByProcessors;
            model.MinimumProcessors = adapter.License.MinimumNumberOfProcessors;

            //Consumption
            model.Compliance.ConsumptionDetailSection.NumberAllocated = adapter.LicensesAssigned.GetValueOrDefault();
            model.Compliance.EntitlementConsumptionSection.ExtraEntitlements = adapter.LicensesPurchased.GetValueOrDefault();
            model.Compliance.ConsumptionDetailSection.GroupAssigned = adapter.LicensesGroupAssigned.GetValueOrDefault();
            model.Compliance.EntitlementConsumptionSection.PurchasedFromPO = adapter.LicensesFromRelatedPurchaseOrderDetails.GetValueOrDefault();
            model.Compliance.ConsumptionDetailSection.MaintenancePurchased = adapter.ActiveMaintenanceCount.GetValueOrDefault();
            model.Compliance.ConsumptionDetailSection.Used = adapter.LicensesUsed.GetValueOrDefault();
            model.Compliance.ConsumedDate = adapter.LastConsumedDate;
            model.Compliance.ConsumptionDetailSection.RawConsumption = adapter.LicensesInstalled.GetValueOrDefault();
            model.Compliance.ConsumptionDetailSection.NUPMinimum = adapter.LastCalculatedNUPMinimum;
            model.Compliance.ConsumptionDetailSection.PeakConsumption = adapter.PeakConsumed;
            model.Compliance.ConsumptionDetailSection.RawInstallation = adapter.RawInstallations;
            model.Compliance.ConsumptionDetailSection.RawUserCount = adapter.RawUserCount;

            //Compliance
            model.Compliance.ComplianceSection.BreachReason = adapter.BreachReason;
            // The breach reason is shown only when the compliance status ID is 2.
            model.ShowBreachReason = adapter.SoftwareLicenseComplianceStatusID == 2;
            model.Compliance.EntitlementConsumptionSection.AdjustedConsumption = adapter.AdjustedConsumption;
            // Without an account service, the user is treated as scoped.
            model.Compliance.EntitlementConsumptionSection.IsUnscopedUser = m_accountService == null ? false : m_accountService.IsUnscopedUser();
            // Takes the first group allocation total for this license from the current-user view,
            // or the default value when there is no row.
            model.Compliance.EntitlementConsumptionSection.GroupAssignments = DatabaseLayer.Session.Query<SoftwareLicenseGroupAllocationTotalsCurrentUser>()
                .Where(x => x.SoftwareLicenseID == model.SoftwareLicenseID)
                .Select(x => x.NumberAllocated).FirstOrDefault();
            // In group-assignment mode, Available is the group total minus the adjusted
            // consumption; for example, 10 and 7 give 3. Otherwise the adapter's own availability
            // is used.
            model.Compliance.EntitlementConsumptionSection.Available = model.Compliance.EntitlementConsumptionSection.ShouldShowGroupAssignment ? model.Compliance.EntitlementConsumptionSection.GroupAssignments - model.Compliance.EntitlementConsumptionSection.AdjustedConsumption : adapter.Availablity;
            // In group-assignment mode, the group total is added to the license total; for
            // example, 10 and 5 give 15.
            model.Compliance.EntitlementConsumptionSection.TotalPurchased = model.Compliance.EntitlementConsumptionSection.ShouldShowGroupAssignment ? model.Compliance.EntitlementConsumptionSection.GroupAssignments + adapter.TotalLicenses.GetValueOrDefault() : adapter.TotalLicenses.GetValueOrDefault();
            model.Compliance.ConsumptionDetailSection.PURSavings = adapter.PURSavings;
            model.Compliance.ConsumptionDetailSection.CalculatedConsumption = adapter.CalculatedConsumption;
            model.Compliance.ConsumptionDetailSection.OverrideConsumption = adapter.OverridedConsumption;
            model.Compliance.EntitlementConsumptionSection.SubjectToTrueUp = adapter.TrueUp;
            model.Compliance.EntitlementConsumptionSection.UnlimitedConsumption = adapter.UnlimitedConsumption;
            
            // A license with ID 0 is not looked up, so the maintenance option stays hidden.
            bool showMaintenance = false;
            if (adapter.LicenseID != 0)
                showMaintenance = DatabaseLayer.Procedures.SoftwareLicenseHasMaintenance(adapter.LicenseID);
            model.Compliance.ConsumptionDetailSection.AllowMaintenanceToExpire = adapter.AllowMaintenanceToExpire;
            model.ShowAllowMaintenanceToExpire = showMaintenance;

            // Converts the stored resale price into the model's currency value.
            model.ResalePrice.FromCurrencyValue(adapter.ResalePrice);
            // fill EndOfLifeInfo
            model.Recipient = adapter.EndOfLifeRecipient;        // Recipient 
            model.Amount.FromCurrencyValue(adapter.ChargeBackPrice);   // Amount

            // Location, corporate unit and cost center each carry a display path and the license's
            // group ID.
            model.Ownership.LocationPath = adapter.Location.Path;      // Location
            model.Ownership.LocationGroupExID = adapter.License.LocationID;      // Location
            model.Ownership.CorporateUnitPath = adapter.Department.Path;  // Corporate Unit
            model.Ownership.CorporateUnitGroupExID = adapter.License.BusinessUnitID;  // Corporate Unit
            model.Ownership.CostCenterPath = adapter.CostCenter.Path;    // Cost Center
            model.Ownership.CostCenterGroupExID = adapter.License.CostCenterID;    // Cost Center
            // The localized category path is used when one exists; otherwise the raw path is used.
            model.CategoryPath = this.m_enterpriseGroupsService.GetGroupExPathI18N(adapter.Category.GroupID) ?? adapter.Category.Path;     // Category
            model.CategoryGroupExID = adapter.License.CategoryID;     // Category

            // fill Ownership
            model.Ownership.ManagerUserID = adapter.License.ManagerID;
            string domain = String.IsNullOrEmpty(adapter.Manager.Domain) ? String.Empty : adapter.Manager.Domain + @"\";
            model.Ownership.ManagerName = domain + adapter.Manager.UserName;     // Owner
            model.PurchasePrice.FromCurrencyValue(adapter.PurchasePrice);    // Purchase Price

            //Exemption
            FillExemptionsByDeviceRole(model);
            model.InfrequentUser = adapter.UserMultiplierInfrequent;
            model.ExternalUser = adapter.UserMultiplierExternal;
            model.AdditionalInfrequentUsers = adapter.AdditionalBulkUsersInfrequent;
            model.AdditionalExternalUsers = adapter.AdditionalBulkUsersExternal;
            model.AdditionalNormalUsers = adapter.AdditionalBulkUsersRegular;
            model.AlternateNonInventoriedUsers = adapter.AlternateNonInventoriedUsers;

            //fill Login History
            model.CreatedBy = adapter.License.CreationUser;
            // Creation and update dates are converted into the operator's time zone for display.
            model.CreationDate = m_systemSettings.ConvertToOperatorTimeZoneFromLocal(adapter.License.CreationDate);
            model.LastUpdatedBy = adapter.License.UpdatedUser;
            model.LastUpdatedDate = m_systemSettings.ConvertToOperatorTimeZoneFromLocal(adapter.License.UpdatedDate);


            // Virtual-application support is flagged as device-level or user-level depending on
            // whether the license type allows user allocations.
            model.IsDeviceLicenseAllowVirtualApplications = !adapter.SoftwareLicenseType.DoesLicenseAllowUserAllocations && adapter.SoftwareLicenseType.DoesLicenseAllowVirtualApplications;

            model.IsUserLicenseAllowVirtualApplications = adapter.SoftwareLicenseType.DoesLicenseAllowUserAllocations && adapter.SoftwareLicenseType.DoesLicenseAllowVirtualApplications;


            // PVU mode stays off except for license type 25, where the policy helper decides.
            model.IsPvuModeEnabled = false;

            if (model.SoftwareLicenseTypeID == 25)
            {
                int[] lstSpecialSettings = { 199 };
                var setting = new ComplianceTenantSettingHelper(DatabaseLayer, lstSpecialSettings);
                model.IsPvuModeEnabled = BeaconPolicyHelper.GetIsPvuModeEnabled(DatabaseLayer);
            }

            // Archived computers are listed only in PVU mode.
            model.ComputerConsumption.ShowArchivedComputers = model.IsPvuModeEnabled;
            GetSaaSManagerLicenseDetails(adapter, model); // Load SaaS License detaill

            // The product is resolved once and shared by the use-rights and volatile mappings.
            SoftwareLicenseProductEditModel product = GetOnlyProduct(adapter);
            MapToModel_UseRights(adapter, model, product);
            MapToModel_Volatile(adapter, model, product);
            MapToModel_GroupAssignments(adapter, model);

            // load custom properties
            CustomPropertyHelper.LoadCustomPropertiesFromAdapter(model, adapter);
            // Cloud service provider details are mapped after the custom properties are loaded.
            MapToModel_CloudServiceProvider(adapter, model);

            // Runs last, after all the consumption values above have been filled in.
            UpdateModel_ConsumptionByGrouping(model);

        }


        /// <summary>
        /// Points the query type at the per-source PVU peak totals function for this license, then
        /// returns its first row, or null when there is none. The override must come before the
        /// query.
        /// </summary>
        protected PvuConsumptionBySourceModel GetConsumptionBySource(int licenseId)
        {
            Session.OverrideTableName<PvuConsumptionBySourceModel>("dbo.TableSoftwareLicensePVUPointsPeakConsumedTotalsPerSourceCurrentUser({0})", licenseId);
            return Session.Query<PvuConsumptionBySourceModel>().FirstOrDefault();
        }

        /// <summary>
        /// Points the query type at the contract use-rights function for this license and returns
        /// the first row, or null when there is none.
        /// </summary>
        private LicenseContractProductUseRights GetContractProductUseRightsByLicenseID(int licenseId)
        {
            Session.OverrideTableName<LicenseContractProductUseRights>("dbo.ContractUseRightsGetByLicenseID({0})", licenseId);
            return Session.Query<LicenseContractProductUseRights>().FirstOrDefault();
        }
    }
}
