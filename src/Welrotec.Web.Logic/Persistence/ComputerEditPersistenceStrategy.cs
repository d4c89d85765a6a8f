/*
 * Loads, saves, deletes and activates compliance computer records for the web edit form by
 * translating between the legacy ComputerPersistence property adapters and
 * ComputerPropertiesModel. Loads go through GetPropertyAdapter or GetPropertyAdapterMultiEdit and
 * then MapToModel, and multi-edit loads fold each computer's model into one consolidated model.
 * Saves run MapToAdapter and DoSave inside a session transaction, then fix up VM host links,
 * license allocations and cloud instance or host rows. A pending computer-type change is applied
 * only after that transaction, and alert processing is triggered last. Activation and ignore
 * operations change the status of several computers at once, and activation first checks the
 * remaining device and server license capacity.
 */
using System;
using System.Linq;
using GalveTix.Compliance.Database.API;
using GalveTix.Compliance.Logic.Core.Impl;
using Welrotec.Web.Data.ViewModels;
using System.Dynamic;
using Welrotec.Web.Core;
using GalveTix.Database.API;
using System.Linq.Expressions;
using GalveTix.Compliance.Logic.Core.API;
using System.Data;
using DevExpress.Xpo;
using System.Collections.Generic;
using Welrotec.Web.Logic.Helpers;
using Welrotec.Web.Logic.Services.EnterpriseGroups;
using GalveTix.Database;
using Welrotec.Web.Logic.Services.Applications;
using Welrotec.Web.Logic.Services.Licenses;
using Welrotec.Web.Logic.Services.SystemSettings;
using Welrotec.Web.Core.Models;
using Welrotec.Web.Core.Persistence;
using Welrotec.Web.Logic.Services.Computers;

namespace Welrotec.Web.Logic.Persistence {
    /// <summary>
    /// Edit strategy for computers, plugged into DynamicPersistenceStrategy, whose LoadEmptyCore,
    /// LoadCore, LoadMultipleCore, CreateCore, UpdateCore and DeleteCore overrides are the entry
    /// points for the form.
    /// </summary>
    public class ComputerEditPersistenceStrategy : DynamicPersistenceStrategy<ComputerPropertiesModel> {
        /// <summary>
        /// Used in MapToModel to convert the creation and update timestamps into the operator's
        /// time zone.
        /// </summary>
        private ISystemSettingsService m_systemSettings;
        /// <summary>
        /// Used in MapToModel to look up the localized path of the category group.
        /// </summary>
        private IEnterpriseGroupsService m_enterpriseGroupsService;

        /// <summary>
        /// Both services are required, and a null argument fails the Ensure checks before any field
        /// is assigned.
        /// </summary>
        public ComputerEditPersistenceStrategy(IComplianceDatabaseLayer databaseLayer, ISystemSettingsService systemSettings, IEnterpriseGroupsService enterpriseGroupsService) : base(databaseLayer) {
            Ensure.ArgumentNotNull("system settings", systemSettings);
            Ensure.ArgumentNotNull("enterpriseGroupsService", enterpriseGroupsService);

            m_systemSettings = systemSettings;
            m_enterpriseGroupsService = enterpriseGroupsService;
        }

        /// <summary>
        /// Builds the model for a new computer: key 0 asks the legacy layer for a blank adapter of
        /// the requested type, which defaults to 1 when none is given. Notifications are not loaded
        /// because a new computer has none yet.
        /// </summary>
        protected override ComputerPropertiesModel LoadEmptyCore(int? type) {
            var legacyPersistence = new ComputerPersistence(DatabaseLayer);
            if (!type.HasValue)
                type = 1;

            var adapter = legacyPersistence.GetPropertyAdapter(0, type.Value);
            var model = new ComputerPropertiesModel();
            MapToModel(adapter, model);
            return model;
        }

        /// <summary>
        /// Single-computer load: maps the adapter for the key and then attaches that computer's
        /// alerts, which the multi-edit path does not do.
        /// </summary>
        protected override ComputerPropertiesModel LoadCore(int key) {
            var legacyPersistence = new ComputerPersistence(DatabaseLayer);
            var adapter = legacyPersistence.GetPropertyAdapter(key);
            var model = new ComputerPropertiesModel();
            MapToModel(adapter, model);
            LoadNotifications(model);
            return model;
        }

        /// <summary>
        /// The legacy persistence object and adapter produced by InternalLoadMultiple are only
        /// needed by UpdateCore, so they are discarded here.
        /// </summary>
        protected override ComputerPropertiesModel LoadMultipleCore(int[] keys) {
            var model = InternalLoadMultiple(keys, out var legacyPersistence, out var adapter);
            return model;
        }

        /// <summary>
        /// Builds one consolidated model for a multi-edit selection. The legacy layer calls the
        /// callback once per computer, and the out parameters let UpdateCore reuse the same
        /// persistence object and adapter for the save that follows.
        /// </summary>
        private ComputerPropertiesModel InternalLoadMultiple(int[] keys, out ComputerPersistence legacyPersistence, out ComputerPropertyAdapter adapter) {
            legacyPersistence = new ComputerPersistence(DatabaseLayer);

            ComputerPropertiesModel returnModel = null;

            // Fetches VM info for all selected computers in one call, returned as a lookup keyed
            // by computer ID, so each callback only does a dictionary read.
            var vms = DatabaseLayer.Procedures.VirtualMachineInfoGetAllByManyComputerID(keys);
            adapter = legacyPersistence.GetPropertyAdapterMultiEdit((pa) => {
                VirtualMachineInfo pair = null;
                // Computers without VM info keep whatever VM object the adapter already has,
                // because pa.VM is replaced only when a match is found.
                vms.TryGetValue(pa.ComplianceComputerID, out pair);
                if(pair!=null) {
                    pa.VM = pair;
                }
                // The first computer seeds the result, which carries the full key list and so
                // reports IsMultiEdit. Every later computer is mapped into a throwaway model and
                // merged, so fields whose values differ across the selection become multi-valued.
                // If the callback never runs, the method returns null.
                if (returnModel == null) {
                    returnModel = new ComputerPropertiesModel(keys);
                    MapToModel(pa, returnModel);
                }
                else {
                    var model = new ComputerPropertiesModel();
                    MapToModel(pa, model);
                    ConsolidateModels(returnModel, model);
                }
            }, 0, keys);
            return returnModel;
        }

        /// <summary>
        /// The adapter is requested with write access for key 0. Mapping, saving and the cloud
        /// instance update all share one transaction, so a failure in any of them leaves nothing
        /// committed.
        /// </summary>
        protected override void CreateCore(ComputerPropertiesModel model) {
            using(var transaction = Session.DoTransaction(IsolationLevel.Unspecified, false)) {
                var legacyPersistence = new ComputerPersistence(DatabaseLayer);
                var adapter = legacyPersistence.GetPropertyAdapter(0, AccessRights.Write);
                MapToAdapter(model, adapter);
                // The one-element array receives the new computer ID from DoSave, although only
                // model.ComplianceComputerID is used afterwards.
                DoSave(legacyPersistence, adapter, model, new int[1]);
                UpdateCloudServiceInstanceData(model, 0);
                Session.ExplicitCommitTransaction();
            }

            // Alert processing runs after the commit, using the ID that DoSave wrote back into the
            // model.
            SaveNotifications(new [] { model.ComplianceComputerID });
        }

        /// <summary>
        /// Update flow: reload the current state as a clone, check write access, hold back any type
        /// change, merge, save and commit, update cloud data, then apply the type change and
        /// reprocess alerts. For multi-edit the key is ignored in favour of model.Ids.
        /// </summary>
        protected override void UpdateCore(int key, ComputerPropertiesModel model) {
            var newComputerTypeId = 0;
            var ids = model.IsMultiEdit ? model.Ids : new int[] { key };
            using(var transaction = Session.DoTransaction(IsolationLevel.Unspecified, false)) {
                ComputerPersistence legacyPersistence;
                ComputerPropertyAdapter adapter;
                ComputerPropertiesModel clone;
                if (model.IsMultiEdit) {
                    clone = InternalLoadMultiple(ids, out legacyPersistence, out adapter);
                } else {
                    legacyPersistence = new ComputerPersistence(DatabaseLayer);
                    adapter = legacyPersistence.GetPropertyAdapter(key);
                    clone = new ComputerPropertiesModel();
                    MapToModel(adapter, clone);
                }
                // Stops the update when the reloaded data is read-only, meaning the adapter did
                // not grant write access.
                EnsureAllowed(!clone.IsReadOnly);


                // do not update the type of cloud instances or hosts
                // use new type only if new type is none of the existing ones
                if(model.InventoryDeviceType != clone.InventoryDeviceType &&
                    model.InventoryDeviceType != 4 &&
                    model.InventoryDeviceType != 6) {
                    // Example: a computer of type 2 edited to type 3 stores 3 here and resets the
                    // model to 2, so the save keeps type 2 and the type procedure switches all ids
                    // to 3 afterwards. Edits to type 4 or 6 are saved directly with the rest of
                    // the model.
                    newComputerTypeId = model.InventoryDeviceType;
                    model.InventoryDeviceType = clone.InventoryDeviceType;
                }

                List<ConcurrencyConflict> conflicts = null;
                // Any conflict between the submitted model and the freshly loaded clone aborts the
                // update with NotSupportedException. In that case the transaction is never
                // committed and none of the later steps run.
                if (Concurrency.TryMerge(model, model, clone, out conflicts)) {
                    DoSave(legacyPersistence, adapter, model, ids);
                    UpdateNotifications(model);
                    Session.ExplicitCommitTransaction();
                }
                else {
                    throw new NotSupportedException("Handling of concurrency conflicts is not supported.");
                }

                // Runs after the commit but still inside the using block. It receives the
                // held-back type, so instance or host rows are chosen for the type the computer is
                // about to get.
                UpdateCloudServiceInstanceData(model, newComputerTypeId);
            }

            // needs to be the last coz this changes the data again
            if (newComputerTypeId > 0)
            {
                // change tris type if needed
                DatabaseLayer.Procedures.ComplianceComputerChangeComputerTypeByComputerIDList(ids, newComputerTypeId);
            }

            // Alert processing covers every edited ID and runs after the type change, so the
            // alerts reflect the final type.
            SaveNotifications(ids);
        }

        /// <summary>
        /// Bulk delete wrapped in its own transaction, unlike DeleteCore, which calls the same
        /// legacy Delete without one.
        /// </summary>
        public void DeleteMany(int[] keys) {
            using(var transaction = Session.DoTransaction(IsolationLevel.Unspecified, false)) {

                var legacyPersistence = new ComputerPersistence(DatabaseLayer);
                legacyPersistence.Delete(keys);
                Session.ExplicitCommitTransaction();
            }
        }

        protected override void DeleteCore(int key) {
            var legacyPersistence = new ComputerPersistence(DatabaseLayer);
            legacyPersistence.Delete(new [] { key });
        }

        /// <summary>
        /// Fetches alerts for this single computer ID and converts them into notification models
        /// for display.
        /// </summary>
        private void LoadNotifications(ComputerPropertiesModel model) {
            var notifications = DatabaseLayer.Procedures.GetAlertsByComputerIDs(new[] { model.ComplianceComputerID });
            model.Notifications = NotificationModel.FillNotifications(notifications);
        }

        /// <summary>
        /// The procedure receives all IDs as one formatted list string built by MultiEditHelper,
        /// not as separate parameters.
        /// </summary>
        private void SaveNotifications(int[] ids) {
            Session.ExecuteProcedure("dbo.ProcessAlertsForComplianceComputers", new object[] { MultiEditHelper.FormatListOfIDs(ids) });
        }

        /// <summary>
        /// Writes the model through the legacy layer and then applies the VM link and license
        /// changes that the adapter does not carry. For a single edit, ids[0] receives the saved
        /// computer ID, which is how CreateCore learns the new key.
        /// </summary>
        private void DoSave(ComputerPersistence legacyPersistence,ComputerPropertyAdapter adapter, ComputerPropertiesModel model,int[] ids) {
            if (!model.IsMultiEdit)
            {
                // In order to trigger the soft logic when editing fields through the web ui
                MapToAdapter(model, adapter);
                model.ComplianceComputerID = legacyPersistence.Save(ref adapter, ids);
                ids[0] = model.ComplianceComputerID;
            }
            else {
                // Multi-edit save: for each selected computer the legacy layer passes that
                // computer's own adapter. The callback reloads it into a fresh model, overlays
                // only the values edited in the consolidated model, and maps the result back.
                // Untouched fields therefore keep each computer's own value instead of one shared
                // value.
                model.ComplianceComputerID = legacyPersistence.Save((singleObjectPropertyAdapter) => {
                    var model2 = new ComputerPropertiesModel();
                    MapToModel(singleObjectPropertyAdapter, model2);
                    UpdateFromConsolidatedModel(model, model2);
                    MapToAdapter(model2, singleObjectPropertyAdapter);
                    SetEnterpriseGroupsMultivaluedFlags(model, singleObjectPropertyAdapter);
                }, ref adapter, ids);
            }

            // VM links and license allocations are stored through separate procedures after the
            // main save, so for a new computer they use the ID assigned by Save.
            UpdateVMLink(model);
            UpdateLicenseAllocation(model);
        }


        /// <summary>
        /// Copies whether the consolidated model marks location, cost center, department and
        /// category as multi-valued onto each computer's adapter during a multi-edit save.
        /// </summary>
        private void SetEnterpriseGroupsMultivaluedFlags(ComputerPropertiesModel model, ComputerPropertyAdapter singleObjectPropertyAdapter) {
            singleObjectPropertyAdapter.IsMultiValuedLocation = model.Ownership.IsPropertyMultiValued(nameof(model.Ownership.LocationGroupExID));
            singleObjectPropertyAdapter.IsMultiValuedCostCenter = model.Ownership.IsPropertyMultiValued(nameof(model.Ownership.CostCenterGroupExID));
            singleObjectPropertyAdapter.IsMultiValuedDepartment = model.Ownership.IsPropertyMultiValued(nameof(model.Ownership.CorporateUnitGroupExID));
            singleObjectPropertyAdapter.IsMultiValuedCategory = model.IsPropertyMultiValued(nameof(model.CategoryGroupExID));
        }

        /// <summary>
        /// Sends each added and each updated license allocation to the same procedure one row at a
        /// time. Removed allocations are not handled here.
        /// </summary>
        private void UpdateLicenseAllocation(ComputerPropertiesModel model) {
            if (model.AssociatedLicenses.HasChanges()) {
                var addedLicenses = model.AssociatedLicenses.Added.ToArray();
                var updatedLicenses = model.AssociatedLicenses.Updated.ToArray();

                if (addedLicenses.Count() > 0) {
                    foreach (var added in addedLicenses) {
                        // A new allocation passes 0 as its allocation ID. When the added entry has
                        // no computer ID, which is the case for a computer that was just created,
                        // it falls back to the model's now-saved ID.
                        Session.ExecuteProcedure("dbo.UpdateLicenseAllocationBySoftwareLicenseIDComputerID", new object[] { 0, added.SoftwareLicenseID, added.ComplianceComputerID ?? model.ComplianceComputerID, null, null, 1, added.Allocated });
                    }
                }

                if (updatedLicenses.Count() > 0) {
                    foreach (var updated in updatedLicenses) {
                        // Updated allocations pass their existing allocation ID and their own
                        // computer ID, with no fallback to the model.
                        Session.ExecuteProcedure("dbo.UpdateLicenseAllocationBySoftwareLicenseIDComputerID", new object[] { updated.SoftwareLicenseAllocationID, updated.SoftwareLicenseID, updated.ComplianceComputerID, null, null, 1, updated.Allocated });
                    }
                }
            }
        }

        /// <summary>
        /// Attaches added VMs to this computer as their host and detaches removed VMs by setting
        /// their host to null. Both calls stamp the current domain user and the local time.
        /// </summary>
        private void UpdateVMLink(ComputerPropertiesModel model) {
            if (model.VirtualMachines.HasChanges()) {
                var addedVM = model.VirtualMachines.Added.ToArray();
                var removedVM = model.VirtualMachines.Removed.ToArray();

                VirtualMachineInfoCollection newVMInfo = new VirtualMachineInfoCollection();

                if (addedVM.Count() > 0) {
                    DatabaseLayer.Procedures.VirtualMachineUpdateHostForAll(addedVM, model.ComplianceComputerID, PropertyAdapterHelper.CurrentDomainUser,  PropertyAdapterHelper.CurrentDomainUser, DateTime.Now);
                }

                if (removedVM.Count() > 0) {
                    DatabaseLayer.Procedures.VirtualMachineUpdateHostForAll(removedVM, null, PropertyAdapterHelper.CurrentDomainUser, PropertyAdapterHelper.CurrentDomainUser, DateTime.Now);
                }
            }
        }


        /// <summary>
        /// Upserts the cloud instance row: an existing row is loaded when CloudServiceInstanceID is
        /// set and non-zero, otherwise a new one is filled in, and all fields are then overwritten
        /// from the model.
        /// </summary>
        private void StoreInstanceData(ComputerPropertiesModel model) {
            CloudServiceInstance info = null;
            if (model.CloudServiceInstanceID != null && model.CloudServiceInstanceID != 0)
                info = DatabaseLayer.CloudServiceInstance.GetByID((long)model.CloudServiceInstanceID);

            if (info == null)
                info = new CloudServiceInstance();

            info.InstanceCloudID = model.InstanceCloudID;
            info.ComplianceComputerIDNullable = model.ComplianceComputerID;
            // A host ID of 0 is treated like no host, so the row stores null instead of 0.
            info.HostComplianceComputerIDNullable = model.ComputerOrVmHostId == 0 || model.ComputerOrVmHostId == null ? (int?)null : model.ComputerOrVmHostId;
            info.CloudServiceProviderID = model.CloudServiceProviderID;
            info.ImageIDNullable = model.Cloud_ImageID;
            info.AccountNullable = model.Cloud_Account;
            info.NetworkIDNullable = model.Cloud_NetworkID;
            info.MacAddressNullable = model.Cloud_MACAddress;
            info.CoreCountNullable = model.Cloud_Cores;
            info.ThreadsPerCoreNullable = model.Cloud_ThreadsPerCore;
            info.CloudServiceInstanceTypeIDNullable   = model.Cloud_InstanceType;
            info.AvailabilityZoneIDNullable = model.Cloud_AvailabilityZone;
            info.CloudServiceRegionIDNullable = model.Cloud_InstanceRegion;
            info.VMEnabledStateIDNullable = model.Cloud_LastKnownState;
            info.InstanceTenancyIDNullable = model.Cloud_InstanceTenancy;
            info.LifecycleModeNullable = model.Cloud_LifecycleMode;
            // Affinity is derived, not edited: it is "host" only when the tenancy is HOST and null
            // for every other tenancy.
            info.InstanceAffinityNullable = model.Cloud_InstanceTenancy == (int)ComplianceComputerAWSHostTenancy.HOST ? ("host") : ((string)null);
            info.HostIDNullable = model.Cloud_HostID;

            DatabaseLayer.Procedures.StoreCloudServiceInstance(info);
        }


        /// <summary>
        /// Always builds a fresh host property keyed by this computer's ID and hands it to the
        /// store procedure, which receives only the region, zone, instance type, power state and VM
        /// type values.
        /// </summary>
        private void StoreVMHostData(ComputerPropertiesModel model) {
            var vmhost = new VMHostProperty();
            vmhost.CloudServiceInstanceTypeIDNullable = model.Cloud_InstanceType;
            vmhost.AvailabilityZoneIDNullable = model.Cloud_AvailabilityZone;
            vmhost.CloudServiceRegionIDNullable = model.Cloud_InstanceRegion;
            vmhost.PowerStateNullable = model.Cloud_Host_LastKnownState;
            vmhost.HostComplianceComputerID = model.ComplianceComputerID;
            vmhost.VMTypeIDNullable = model.VM_Type;

            DatabaseLayer.Procedures.StoreCloudServiceHostInstance(vmhost);
        }



        /// <summary>
        /// Decides whether cloud instance or cloud host data is stored or removed. With provider
        /// UNSPECIFIED, existing instance or host data is removed when properties were set or
        /// during multi-edit. Otherwise the target type decides: the held-back type or, when it is
        /// 0, the current kind of computer.
        /// </summary>
        private void UpdateCloudServiceInstanceData(ComputerPropertiesModel model, int newComputerTypeId) {
            if (model.CloudServiceProviderID == (int)ProviderType.UNSPECIFIED) {
                if (model.IsCloudInstance && (model.IsCloudInstancePropertiesSet || model.IsMultiEdit)) {
                    // In multi-edit, model.Ids supplies every selected computer. For a single edit
                    // Ids is null and the one computer ID is used.
                    DatabaseLayer.Procedures.RemoveCloudServiceInstancesByComplianceComputerIDs(model.Ids ?? new int[] { model.ComplianceComputerID });
                }
                else if (model.IsCloudHost && (model.IsCloudHostPropertiesSet || model.IsMultiEdit)) {
                    DatabaseLayer.Procedures.RemoveCloudServiceHostDataByComplianceComputerIDs(model.Ids ?? new int[] { model.ComplianceComputerID });
                }
            }
            else if (model.CloudServiceProviderID != (int)ProviderType.UNSPECIFIED) {
                // Because && binds tighter than ||, this reads as INSTANCE, or UNKNOWN, or (no
                // pending change and already a cloud instance). Example: a host changing to
                // INSTANCE stores instance data when its properties are set and then removes the
                // stale host data.
                if (newComputerTypeId == (int)ComplianceComputerTypeEnum.INSTANCE || newComputerTypeId == (int)ComplianceComputerTypeEnum.UNKNOWN || newComputerTypeId == 0 && model.IsCloudInstance) {
                    if (model.IsCloudInstancePropertiesSet) {
                        StoreInstanceData(model);
                    }
                    if (model.IsCloudHost) {
                        DatabaseLayer.Procedures.RemoveCloudServiceHostDataByComplianceComputerIDs(model.Ids ?? new int[] { model.ComplianceComputerID });
                    }
                }
                else if (newComputerTypeId == (int)ComplianceComputerTypeEnum.HOST || newComputerTypeId == 0 && model.IsCloudHost) {
                    if (model.IsCloudHostPropertiesSet || model.IsCloudInstancePropertiesSet) {
                        StoreVMHostData(model);
                    }
                    if (model.IsCloudInstance) {
                        DatabaseLayer.Procedures.RemoveCloudServiceInstancesByComplianceComputerIDs(model.Ids ?? new int[] { model.ComplianceComputerID });
                    }
                }
            }
        }

        protected virtual void UpdateApplications(ComputerPropertiesModel model) {
        }

        protected virtual void UpdatePurchases(LicenseEditModel model) {
        }

        /// <summary>
        /// Fills the model from a legacy adapter. The adapter itself is not changed; extra session
        /// queries fetch the VM host computer, the TDS computer model ID and any container image.
        /// It also reads tenant settings, the PVU policy and custom properties.
        /// </summary>
        protected virtual void MapToModel(ComputerPropertyAdapter adapter, ComputerPropertiesModel model) {

            ComplianceComputer _vmHostComputer = null;
            if (adapter.VMHost != null ){
                _vmHostComputer = Session.Query<ComplianceComputer>().Where(m => m.ComplianceComputerID == adapter.VMHost.ComplianceComputerID).FirstOrDefault();
            }
            
            // True only for a VM with no asset of its own whose host computer exists and is linked
            // to an asset (AssetID non-zero).
            if (adapter.LinkedAsset == null && _vmHostComputer != null && _vmHostComputer.AssetID != 0 && adapter.ComputerTypeID == (int)ComputerTypeID.VM) {
                model.HasVirtualMachineFollowedHost = true;
            }
            else {
                model.HasVirtualMachineFollowedHost = false;
            }

            model.IsPvuModeEnabled = BeaconPolicyHelper.GetIsPvuModeEnabled(DatabaseLayer);

            // Anything less than write access makes the form read-only, and UpdateCore refuses to
            // save such a computer.
            model.IsReadOnly = !(adapter.AccessAllowed == PropertyAdapterAccess.Write);
            model.ComplianceComputerID = adapter.ComplianceComputerID;
            model.ComputerTypeID = adapter.ComputerTypeID;
            model.Status = adapter.ComplianceComputerStatusID;
            model.Name = adapter.ComputerName;
            model.Domain = adapter.DomainName;
            model.Role = adapter.ComputerRoleID;
            model.ComplianceStatus = adapter.AssetComplianceStatusID;
            model.Manufacturer = adapter.Manufacturer;
            // Overrideable fields go through OverrideablePropertyPersistence, which is given
            // whether inventory overrides are allowed for this computer (only for computers that
            // are not manual).
            OverrideAccessorFor(adapter.ComplianceComputer, m => m.ModelNo).MapToModel(model.ComputerModel);
            model.IPAddress = adapter.IPAddress;
            model.MACAddress = adapter.MACAddress;
            model.SerialNumber = adapter.SerialNumber;
            model.ChassisNumber = adapter.HostIdentifyingNumber;

            model.LastInventoryDate = adapter.InventoryDate;
            model.LastInventorySource = adapter.InventoryAgent;
            model.LastInventorySourceLocalized = adapter.InventoryAgentLocalized;
            model.InventoryConnectionName = adapter.InventoryConnectionName;

            // A missing provider maps to 0, which the save path compares against
            // ProviderType.UNSPECIFIED.
            model.CloudServiceProviderID = adapter.CloudServiceProviderID ?? 0;
            model.InventoryDeviceType = adapter.ComplianceComputer.ComplianceComputerTypeID;

            model.HostID = adapter.HostID;
            model.FirmwareSerialNumber = adapter.FirmwareSerialNumber;
            model.MachineID = adapter.MachineID;
            model.IMEI = adapter.IMEI;
            model.PhoneNo = adapter.PhoneNo;
            model.EmailAddress = adapter.EmailAddress;
            if (adapter.LinkedAsset != null) {
                model.LinkedAssetId = adapter.LinkedAsset.AssetID;
                model.LinkedToAsset = adapter.LinkedAsset.ShortDescription;
            }

            var model2 = Session.Query<TDSComputer>().Where(m => m.ComplianceComputerID == adapter.ComplianceComputerID).FirstOrDefault();
            if (model2 != null) {
                model.ComputerModelTPID = model2.ModelTechnopediaID;
            }

            model.HasLinkedAsset = adapter.HasLinkedAsset;
            model.OperatingSystem = adapter.OperatingSystem;
            model.ServicePack = adapter.ServicePack;
            NullableOverrideAccessorFor(adapter.ComplianceComputer, m => m.NumberOfProcessors).MapToModel(model.Processors);
            NullableOverrideAccessorFor(adapter.ComplianceComputer, m => m.NumberOfCores).MapToModel(model.Cores);
            NullableOverrideAccessorFor(adapter.ComplianceComputer, m => m.NumberOfLogicalProcessors).MapToModel(model.Threads);
            NullableOverrideAccessorFor(adapter.ComplianceComputer, m => m.PartialNumberOfProcessors).MapToModel(model.PartialNoOfProcessors);
            OverrideAccessorFor(adapter.ComplianceComputer, m => m.ProcessorType).MapToModel(model.ProcessorType);
            NullableOverrideAccessorFor(adapter.ComplianceComputer, m => m.MaxClockSpeed).MapToModel(model.ClockSpeed);
            NullableOverrideAccessorFor(adapter.ComplianceComputer, m => m.NumberOfSockets).MapToModel(model.Sockets);
            // Memory and disk are held in bytes on the adapter and shown in gigabytes, and
            // MapToAdapter converts back only for manual computers.
            model.RAM = Conversion.BytesToGigabytes(adapter.TotalMemory);
            model.Disk = Conversion.BytesToGigabytes(adapter.TotalDiskSpace);
            model.HardDrives = adapter.NumberOfHardDrives;
            model.DisplayAdapters = adapter.NumberOfDisplayAdapters;
            model.NetworkCards = adapter.NumberOfNetworkCards;
            model.AssignedChassisType = adapter.ComplianceComputer.AssignedChassisTypeIDNullable;
            // An unknown chassis type is shown as an empty string instead of null.
            model.InventoryChassisType = adapter.ChassisType == null ? string.Empty : adapter.ChassisType.DisplayName;

            model.VM_Name = adapter.VM.FriendlyName;
            model.VM_GuestFullName = adapter.GuestFullName;
            model.VM_UUID = adapter.UUID;
            model.VM_Location = adapter.VMLocation;
            // A VM without a stored type shows as VMType.Unspecified.
            model.VM_Type = adapter.VM.IsVMTypeIDNull ? (int)VMType.Unspecified : adapter.VM.VMTypeID;
            model.VM_Pool = adapter.PoolName;
            model.VM_TotalMemory = Conversion.BytesToGigabytes(adapter.VMTotalMemory);
            model.VM_MemoryUsage = Conversion.BytesToGigabytes(adapter.VMMemoryUsage);
            model.VM_CPUUsage = adapter.VMCPUUsage;
            model.VM_LastKnownState = adapter.VM.VMEnabledStateIDNullable;
            model.VM_AffinityEnabled = adapter.AffinityEnabled;
            model.VM_CPUAffinity = adapter.CPUAffinity;
            model.VM_CoreAffinity = adapter.CoreAffinity;
            model.ComputerOrVmHostId = adapter.VM.HostComplianceComputerIDNullable;
            model.Host = adapter.VM.HostName;
            model.VM_PartitionID = adapter.PartitionID;
            model.VM_PartitionNumber = adapter.PartitionNumber;
            model.VM_MaxThreads = adapter.VM.MaxNumberOfLogicalProcessors;
            model.VM_Pool_MaxThreads = adapter.VM.PoolMaxNumberOfLogicalProcessorsNullable;
            model.VM_Pool_ProcessorSet = adapter.VM.PoolProcessorSetNameNullable;
            model.VM_Pool_ZoneResMgmtMethod = adapter.VM.ZoneResourceManagementMethodTypeIDNullable;
            model.VM_Pool_Threads = adapter.VM.PoolNumberOfLogicalProcessorsNullable;

            // Threads per core is rounded up from the host's counts. Example: 16 logical
            // processors on 6 cores gives 2.67, shown as 3. A missing host or a host with 0 cores
            // gives null.
            if (_vmHostComputer == null || _vmHostComputer.NumberOfCores == 0) {
                model.VM_Pool_ThreadsPerCore = null;
            }
            else {
                model.VM_Pool_ThreadsPerCore = (int)Math.Ceiling( ( (double)_vmHostComputer.NumberOfLogicalProcessors / _vmHostComputer.NumberOfCores ));
            }

            model.Calculated = adapter.CalculatedUser.UserName;
            model.CalculatedUserID = adapter.CalculatedUser.ComplianceUserID;
            model.LastLoggedOnUserID = adapter.LastLoggedOnUser.ComplianceUserID;
            model.LastLoggedOn = adapter.LastLoggedOnUser.UserName;
            model.Ownership.LocationPath = adapter.Location.Path;
            model.Ownership.LocationGroupExID = adapter.ComplianceComputer.LocationIDNullable;
            model.Ownership.Region = adapter.Region != null ? adapter.Region.DefaultValue : null;
            model.Ownership.CorporateUnitPath = adapter.Department.Path;
            model.Ownership.CorporateUnitGroupExID = adapter.ComplianceComputer.BusinessUnitIDNullable;
            model.Ownership.CostCenterPath = adapter.CostCenter.Path;
            model.Ownership.CostCenterGroupExID = adapter.ComplianceComputer.CostCenterIDNullable;
            // The localized category path is preferred, and the adapter's plain path is used when
            // the service returns null.
            model.CategoryPath = m_enterpriseGroupsService.GetGroupExPathI18N(adapter.Category.GroupID) ?? adapter.Category.Path;
            model.CategoryGroupExID = adapter.ComplianceComputer.CategoryIDNullable;
            model.Ownership.AssignedUserID = adapter.ComplianceComputer.AssignedUserIDNullable;
            model.Ownership.AssignedUser = adapter.AssignedUser.UserName;
            model.CreatedBy = adapter.ComplianceComputer.CreationUser;
            // Both timestamps are stored in server local time and converted to the operator's time
            // zone for display.
            model.CreationDate = m_systemSettings.ConvertToOperatorTimeZoneFromLocal(adapter.ComplianceComputer.CreationDate);
            model.LastUpdatedBy = adapter.ComplianceComputer.UpdatedUser;
            model.LastUpdatedDate = m_systemSettings.ConvertToOperatorTimeZoneFromLocal(adapter.ComplianceComputer.UpdatedDate);
            // The sync flag is read only for a single-edit VM and is true when the tenant
            // setting's value is exactly "1". In every other case it keeps the model's default.
            if (model.ComputerTypeID == (int)ComputerTypeID.VM && !adapter.IsMultiEdit) {
                model.SyncLocationwithVMHost = DatabaseLayer.ComplianceTenantSetting.GetBySettingNameID((int)ItemID.VM_SyncLocationWithVMHost).SettingValue.Equals("1");
            }


            // Instance and host fields share the same model properties, so only one block is
            // filled, and a computer that is an instance never reads host properties.
            if (model.IsCloudInstance) {
                model.CloudServiceInstanceID = adapter.CloudServiceInstanceProperty.CloudServiceInstanceID;
                model.InstanceCloudID = adapter.CloudServiceInstanceProperty.InstanceCloudID;
                model.Cloud_ImageID = adapter.CloudServiceInstanceProperty.ImageID;
                model.Cloud_Account = adapter.CloudServiceInstanceProperty.Account;
                model.Cloud_NetworkID = adapter.CloudServiceInstanceProperty.NetworkID;
                model.Cloud_InstanceType = adapter.CloudServiceInstanceProperty.CloudServiceInstanceTypeIDNullable;
                model.Cloud_AvailabilityZone = adapter.CloudServiceInstanceProperty.AvailabilityZoneIDNullable;
                model.Cloud_InstanceRegion = adapter.CloudServiceInstanceProperty.CloudServiceRegionIDNullable;
                model.Cloud_LastKnownState = adapter.CloudServiceInstanceProperty.VMEnabledStateIDNullable;
                model.Cloud_InstanceTenancy = adapter.CloudServiceInstanceProperty.InstanceTenancyIDNullable;
                model.Cloud_LaunchTime = adapter.CloudServiceInstanceProperty.LaunchTimeNullable;
                model.Cloud_LifecycleMode = adapter.CloudServiceInstanceProperty.LifecycleMode;
                model.Cloud_MACAddress = adapter.CloudServiceInstanceProperty.MacAddressNullable;
                model.Cloud_Cores = adapter.CloudServiceInstanceProperty.CoreCountNullable;
                model.Cloud_ThreadsPerCore = adapter.CloudServiceInstanceProperty.ThreadsPerCoreNullable;
                model.Cloud_HostID = adapter.CloudServiceInstanceProperty.HostID;
            }
            else if (model.IsCloudHost) {
                model.Cloud_InstanceType = adapter.HostProperty.CloudServiceInstanceTypeIDNullable;
                model.Cloud_AvailabilityZone = adapter.HostProperty.AvailabilityZoneIDNullable;
                model.Cloud_InstanceRegion = adapter.HostProperty.CloudServiceRegionIDNullable;
                model.Cloud_Host_LastKnownState = adapter.HostProperty.PowerStateNullable;
                model.Cloud_LaunchTime = adapter.HostProperty.AllocationTimeNullable;
                model.Cloud_HostID = adapter.HostID;
            }

            var helper = new ComplianceTenantSettingHelper(DatabaseLayer);
            model.ShowContainers = helper.GetSettingValueBool((int)ItemID.ShowContainers);

            // For container images the computer name is the image ID. Only the first container
            // image record found for this computer supplies the repository tags, digests, type and
            // creation date.
            if (model.ComputerTypeID == (int)ComputerTypeID.IMAGE) {
                model.ImageID = adapter.ComputerName;
                model.ShortImageID = ShortImageName(adapter.ComputerName);
                var image = ((ICoreTables)DatabaseLayer).ContainerImage.GetAllByImageComplianceComputerID(model.ComplianceComputerID).FirstOrDefault();
                if (image != null) {
                    model.RepoTags = image.RepoTags;
                    model.RepoDigests = image.RepoDigests;
                    model.ImageType = image.Type;
                    model.ImageCreatedDate = image.CreatedDateNullable;
                }
            }

            // Custom properties are loaded last, after all built-in fields are set.
            CustomPropertyHelper.LoadCustomPropertiesFromAdapter(model, adapter);
        }

        private string QualifiedName(UserInfo user) {
            return QualifyName(user.Domain, user.UserName);
        }

        private string QualifyName(string domain, string username) {
            if (!string.IsNullOrEmpty(domain)) {
                return domain + "\\" + username;
            }
            return username;
        }

        /// <summary>
        /// Strips every "sha256:" prefix and keeps at most the first 12 characters. Example:
        /// "sha256:0123456789abcdef" becomes "0123456789ab". Null or empty input is returned
        /// unchanged.
        /// </summary>
        private string ShortImageName(string imageId) {
            if (!string.IsNullOrEmpty(imageId)) {
                var shortId = imageId.Replace("sha256:", "");
                return shortId.Length > 12 ? shortId.Substring(0, 12) : shortId;
            }
            return imageId;
        }


        /// <summary>
        /// Copies form values onto the legacy adapter before saving. It is called once per computer
        /// during multi-edit, with a model already overlaid from the consolidated edits.
        /// </summary>
        protected virtual void MapToAdapter(ComputerPropertiesModel model, ComputerPropertyAdapter adapter) {
            adapter.ComplianceComputerID = model.ComplianceComputerID;
            OverrideAccessorFor(adapter.ComplianceComputer, m => m.ModelNo).GetFromModel(model.ComputerModel);
            adapter.AssetComplianceStatusID = model.ComplianceStatus;
            adapter.ComputerRoleID = model.Role;
            // Provider UNSPECIFIED is stored as null on the record, which is the reverse of the
            // null-to-0 mapping in MapToModel.
            if (model.CloudServiceProviderID == (int)ProviderType.UNSPECIFIED) {
                adapter.ComplianceComputer.CloudServiceProviderIDNullable = null;
            } else {
                adapter.ComplianceComputer.CloudServiceProviderID = model.CloudServiceProviderID;
            }
            adapter.ComplianceComputer.ComplianceComputerTypeID = model.InventoryDeviceType;
            adapter.ComputerName = model.Name;

            // A null domain leaves the adapter's existing domain in place instead of clearing it.
            if (model.Domain != null) {
                adapter.DomainName = model.Domain;
            }

            adapter.ComplianceComputer.ManufacturerNullable = model.Manufacturer;
            adapter.ComplianceComputer.IPAddressNullable = model.IPAddress;
            adapter.ComplianceComputer.MACAddressNullable = model.MACAddress;
            adapter.ComplianceComputer.SerialNoNullable = model.SerialNumber;
            adapter.ComplianceComputer.HostIdentifyingNumberNullable = model.ChassisNumber;
            // For a single edit whose source text appears inside the literal
            // "ComplianceComputerInventorySourceType.Manual" (for example "Manual"), a missing
            // inventory date falls back to the creation date. In all other cases the date is
            // copied as is, including null.
            if (!model.IsMultiEdit && model.LastInventorySource != null && "ComplianceComputerInventorySourceType.Manual".Contains(model.LastInventorySource)) {
                adapter.InventoryDate = model.LastInventoryDate ?? model.CreationDate;
            }
            else {
                adapter.InventoryDate = model.LastInventoryDate;
            }

            adapter.OperatingSystem = model.OperatingSystem;
            adapter.ServicePack = model.ServicePack;
            NullableOverrideAccessorFor(adapter.ComplianceComputer, m => m.NumberOfProcessors).GetFromModel(model.Processors);
            NullableOverrideAccessorFor(adapter.ComplianceComputer, m => m.NumberOfCores).GetFromModel(model.Cores);
            NullableOverrideAccessorFor(adapter.ComplianceComputer, m => m.NumberOfLogicalProcessors).GetFromModel(model.Threads);
            NullableOverrideAccessorFor(adapter.ComplianceComputer, m => m.PartialNumberOfProcessors).GetFromModel(model.PartialNoOfProcessors);
            OverrideAccessorFor(adapter.ComplianceComputer, m => m.ProcessorType).GetFromModel(model.ProcessorType);
            NullableOverrideAccessorFor(adapter.ComplianceComputer, m => m.MaxClockSpeed).GetFromModel(model.ClockSpeed);
            NullableOverrideAccessorFor(adapter.ComplianceComputer, m => m.NumberOfSockets).GetFromModel(model.Sockets);
            // Hardware totals are written only for manual or new computers, and only where the
            // form supplied a value, so null fields keep the adapter's existing numbers.
            if (IsManualComputer(adapter.ComplianceComputer)) {
                if (model.RAM.HasValue) {
                    adapter.TotalMemory = Conversion.GigabytesToBytes((double)model.RAM.Value);
                }
                if (model.Disk.HasValue) {
                    adapter.TotalDiskSpace = Conversion.GigabytesToBytes((double)model.Disk.Value);
                }
                if (model.HardDrives.HasValue) {
                    adapter.NumberOfHardDrives = model.HardDrives.Value;
                }
                if (model.DisplayAdapters.HasValue) {
                    adapter.NumberOfDisplayAdapters = model.DisplayAdapters.Value;
                }
                if (model.NetworkCards.HasValue) {
                    adapter.NumberOfNetworkCards = model.NetworkCards.Value;
                }
            }
            adapter.ComplianceComputer.AssignedChassisTypeIDNullable = model.AssignedChassisType;
            adapter.ComplianceComputerStatusID = model.Status;
            var owner = model.Ownership;
            // With location sync on for a single edit, the group the adapter already holds is
            // re-fetched and kept, so a location chosen on the form is not applied.
            if (model.SyncLocationwithVMHost && !adapter.IsMultiEdit) {
                adapter.Location = GroupFor(adapter.Location.GroupExID);
                adapter.ComplianceComputer.LocationIDNullable = adapter.Location.GroupExID;
            }
            else {
                adapter.Location = GroupFor(owner.LocationGroupExID);
                adapter.ComplianceComputer.LocationIDNullable = owner.LocationGroupExID;
            }
            adapter.Department = GroupFor(owner.CorporateUnitGroupExID);
            adapter.ComplianceComputer.BusinessUnitIDNullable = owner.CorporateUnitGroupExID; 
            adapter.CostCenter = GroupFor(owner.CostCenterGroupExID);
            adapter.ComplianceComputer.CostCenterIDNullable = owner.CostCenterGroupExID;
            adapter.Category = GroupFor(model.CategoryGroupExID);
            adapter.ComplianceComputer.CategoryIDNullable = model.CategoryGroupExID;
            // Without an assigned user ID the adapter gets an empty UserInfo instead of null.
            adapter.AssignedUser = owner.AssignedUserID.HasValue ? new UserInfo(owner.AssignedUserID.Value) : new UserInfo();
            adapter.ComplianceComputer.AssignedUserIDNullable = owner.AssignedUserID;

            adapter.VM.FriendlyName = model.VM_Name;
            adapter.GuestFullName = model.VM_GuestFullName;
            adapter.VMLocation = model.VM_Location;
            adapter.VM.VMTypeIDNullable = model.VM_Type;
            //Pool name can not be chnaged
            adapter.VMTotalMemory = Conversion.GigabytesToBytes(model.VM_TotalMemory);
            adapter.VMMemoryUsage = Conversion.GigabytesToBytes(model.VM_MemoryUsage);
            adapter.VMCPUUsage = model.VM_CPUUsage;
            adapter.VM.VMEnabledStateIDNullable = model.VM_LastKnownState;
            adapter.AffinityEnabled = model.VM_AffinityEnabled;
            adapter.CPUAffinity = model.VM_CPUAffinity;
            adapter.CoreAffinity = model.VM_CoreAffinity;
            // The cloud host ID is used when no plain host ID is set, because MapToModel loads the
            // host ID for cloud hosts into Cloud_HostID.
            adapter.HostID = model.HostID ?? model.Cloud_HostID;
            adapter.FirmwareSerialNumber = model.FirmwareSerialNumber;
            adapter.MachineID = model.MachineID;
            adapter.PartitionID = model.VM_PartitionID;
            adapter.PartitionNumber = model.VM_PartitionNumber;
            adapter.IMEI = model.IMEI;
            adapter.EmailAddress = model.EmailAddress;
            adapter.PhoneNo = model.PhoneNo;

            // Clearing the host resets the manual flag, and choosing a different host sets it.
            // Resubmitting the same host leaves the flag as it was.
            if (!model.ComputerOrVmHostId.HasValue) {
                adapter.VM.IsHostAssignedManually = false;
            } else if (adapter.VM.HostComplianceComputerIDNullable != model.ComputerOrVmHostId) {
                adapter.VM.IsHostAssignedManually = true;
            }

            // The host ID and name are always overwritten after the flag has been decided, because
            // the comparison above needs the adapter's previous host ID.
            adapter.VM.HostComplianceComputerIDNullable = model.ComputerOrVmHostId;
            adapter.VM.HostName = model.Host;

            MapToAdapterCustomProperties(model, adapter);
        }

        /// <summary>
        /// Rebuilds the adapter's custom property value collection from scratch. It contains only
        /// properties defined for the computer's type, present on the model and marked as changed.
        /// </summary>
        private void MapToAdapterCustomProperties(ComputerPropertiesModel model, ComputerPropertyAdapter adapter) {
            adapter.ComplianceComputerPropertyValueCollection = new ComplianceComputerPropertyValueCollection();

            IDictionary<string, object> modelCompProps = model.GetCustomProperties();
            var compProps = Session.GetObjectsByField<ComplianceComputerTypeProperty>("ComplianceComputerTypeID", model.ComputerTypeID);

            foreach (var compType in compProps) {
                if(modelCompProps.ContainsKey(compType.PropertyName)) {
                    if (model.HasPropertyChanged(compType.PropertyName)) {
                        ComplianceComputerPropertyValue changedProperty = new ComplianceComputerPropertyValue();
                        changedProperty.ComplianceComputerTypePropertyID = compType.ComplianceComputerTypePropertyID;
                        // A null value is saved as an empty string, and every entry is marked
                        // Added whether or not a stored value already exists.
                        changedProperty.PropertyValue = Conversion.ConvertTo<string>(model.GetPropertyValue(compType.PropertyName)) ?? string.Empty;
                    
                        changedProperty.ModifyState = DatabaseObject.ModifyStates.Added; 
                    
                        adapter.ComplianceComputerPropertyValueCollection.Add(changedProperty);
                    }
                }
            }
        }

        /// <summary>
        /// A null or empty ID yields an unsaved GroupEx with ID 0 instead of a database lookup.
        /// </summary>
        private GalveTix.Compliance.Database.API.GroupEx GroupFor(string groupExID) {
            return !string.IsNullOrEmpty(groupExID) ? DatabaseLayer.GroupEx.GetByID(groupExID) : new GroupEx(0);
        }

        /// <summary>
        /// An empty ID array returns NoResult. When any limit would be exceeded, that result is
        /// returned and no status is changed.
        /// </summary>
        public ChangeToActiveStatusResult ActivateInventory(int[] ids) {
            if (ids.Any()) {
                var result = IsChangeToActiveWithinLicenseLimits(ids);
                if (result == ChangeToActiveStatusResult.NoLimitExceeded) {
                    // Only computers the current user may modify are activated, so IDs the user
                    // may not modify are silently left out of the batch.
                    var objs = Session.GetObjects<ComplianceComputer>(Session.FilterByCurrentUser<ComplianceComputer>((System.Collections.IEnumerable)ids, "modify"));
                    foreach (var obj in objs) {
                        obj.ComplianceComputerStatusID = (int)ComplianceComputerStatusEnum.Active;
                    }
                    DatabaseLayer.ComplianceComputer.SaveAll(new ComplianceComputerCollection(objs));
                }
                return result;
            }

            return ChangeToActiveStatusResult.NoResult;
        }

        /// <summary>
        /// Only selected computers that are not yet active are counted. Example: 3 inactive
        /// computers, 2 of them servers, with 1 free server slot and 2 free device slots gives
        /// DeviceAndServerLimitExceeded, because 2 &gt; 1 and 3 &gt; 2.
        /// </summary>
        public ChangeToActiveStatusResult IsChangeToActiveWithinLicenseLimits(int[] ids) {
            var result = ChangeToActiveStatusResult.NoLimitExceeded;

            var allObjs = Session.Query<FNMPComplianceComputerLicense>(ids).Where(c => !c.IsActive).Select(c => c.IsServer);
            if (allObjs.Any()) {
                var allObjsCount = allObjs.Count();
                var serverCount = allObjs.Where(c => c == true).Count();

                if (serverCount > GetAvailableActiveServerInventory()) {
                    result = ChangeToActiveStatusResult.ServerLimitExceeded;
                }
                if (allObjsCount > GetAvailableActiveDeviceInventory()) {
                    result = result == ChangeToActiveStatusResult.ServerLimitExceeded ? ChangeToActiveStatusResult.DeviceAndServerLimitExceeded : ChangeToActiveStatusResult.DeviceLimitExceeded ;
                }
            }
            return result;
        }

        /// <summary>
        /// Remaining device capacity: a positive license maximum minus the active count, a negative
        /// maximum means no limit, and 0 means no capacity. Example: a maximum of 100 with 80
        /// active gives 20, and 120 active gives -20, so any activation then exceeds the limit.
        /// </summary>
        public int GetAvailableActiveDeviceInventory() {
            int computerCount = DatabaseLayer.Procedures.ComputerGetActiveCount();
            int maxActiveDevices = ProductActivation.Instance.GetMaxManagedDevices();

            if (maxActiveDevices > 0) {
                return maxActiveDevices - computerCount;
            } else if (maxActiveDevices < 0) {
                return int.MaxValue;
            } else {
                return 0;
            }
        }

        /// <summary>
        /// Same rules as the device check, applied to the server license maximum and the active
        /// server count.
        /// </summary>
        public int GetAvailableActiveServerInventory() {
            int serverCount = DatabaseLayer.Procedures.ServerGetActiveCount();
            int maxActiveServers = ProductActivation.Instance.GetMaxManagedServers();

            if (maxActiveServers > 0) {
                return maxActiveServers - serverCount;
            } else if (maxActiveServers < 0) {
                return int.MaxValue;
            } else {
                return 0;
            }
        }

        public bool IsServerOperatingSystem(string OS)
        {
            return DatabaseLayer.Procedures.IsServerOperatingSystemProcedure(OS);
        }

        /// <summary>
        /// Sets Ignored status on the computers the current user may modify, without any license
        /// check.
        /// </summary>
        public void IgnoreInventory(int[] ids) {
            var objs = Session.GetObjects<ComplianceComputer>(Session.FilterByCurrentUser<ComplianceComputer>(ids, "modify"));
            foreach (var obj in objs) {
                obj.ComplianceComputerStatusID = (int)ComplianceComputerStatusEnum.Ignored;
            }
            DatabaseLayer.ComplianceComputer.SaveAll(new ComplianceComputerCollection(objs));
        }

        #region User Override

        /// <summary>
        /// Wraps a reference-typed property so that reads and writes honour user overrides of
        /// inventoried values, which are allowed only for computers that are not manual.
        /// </summary>
        private OverrideablePropertyPersistence<ComplianceComputer, TProperty, TProperty> OverrideAccessorFor<TProperty>(ComplianceComputer computer, Expression<Func<ComplianceComputer, TProperty>> propertyAccessor) where TProperty : class {
            return new OverrideablePropertyPersistence<ComplianceComputer, TProperty, TProperty>(computer, propertyAccessor, IsInventoryOverrideAllowed(computer));
        }

        /// <summary>
        /// Nullable counterpart for value-typed properties, which exposes the property to the model
        /// as TProperty?.
        /// </summary>
        private OverrideablePropertyPersistence<ComplianceComputer, TProperty, TProperty?> NullableOverrideAccessorFor<TProperty>(ComplianceComputer computer, Expression<Func<ComplianceComputer, TProperty>> propertyAccessor) where TProperty : struct {
            return new OverrideablePropertyPersistence<ComplianceComputer, TProperty, TProperty?>(computer, propertyAccessor, IsInventoryOverrideAllowed(computer));
        }

        private bool IsInventoryOverrideAllowed(ComplianceComputer computer) {
            return !IsManualComputer(computer);
        }

        /// <summary>
        /// A computer counts as manual when it is new (ID 0) or its inventory source is Manual.
        /// Such computers are edited directly instead of through overrides.
        /// </summary>
        private bool IsManualComputer(ComplianceComputer computer) {
            return computer.ComplianceComputerID == 0 || computer.ComplianceComputerInventorySourceTypeID == (int)ComplianceComputerInventorySourceTypeEnum.Manual;
        }
        #endregion
    }


}
