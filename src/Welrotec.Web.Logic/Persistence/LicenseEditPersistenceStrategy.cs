/*
 * LicenseEditPersistenceStrategy loads, creates and updates license edit models through property
 * adapters from LicenseAdapterPersistence. Loads map an adapter onto a new model; a multi-license
 * load merges each further license into the first model. An update reloads the stored license to
 * check rights, keep server-owned fields, handle a license type change and merge for concurrency
 * before DoSave. For a single license, DoSave maps the model, saves the adapter to get the license
 * ID, then updates the related tables in a fixed order that depends on that ID. For multi-edit,
 * DoSave instead applies the consolidated changes to each license inside the save callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welrotec.Common.Logging;
using Welrotec.Web.Core;
using Welrotec.Web.Core.Configuration;
using Welrotec.Web.Core.Models;
using Welrotec.Web.Core.Persistence;
using Welrotec.Web.Data.ViewModels;
using Welrotec.Web.Logic.Services.EnterpriseGroups;
using Welrotec.Web.Logic.Services.Licenses.ConsumptionByRegion;
using Welrotec.Web.Logic.Services.Licenses.ConsumptionBySources;
using Welrotec.Web.Logic.Services.Operators;
using Welrotec.Web.Logic.Services.SystemSettings;
using GalveTix.Compliance.Database.API;
using GalveTix.Compliance.Logic.Core.API;
using GalveTix.Compliance.Logic.Core.Impl;
using GalveTix.Database.API;

namespace Welrotec.Web.Logic.Persistence
{
    public partial class LicenseEditPersistenceStrategy : DynamicPersistenceStrategy<LicenseEditModel>
    {
        /// <summary>
        /// Used in MapToAdapter as the fallback minimum cores per host when the posted value is
        /// missing.
        /// </summary>
        private const int m_minimumCoresPerHost = 16;
        private const int m_minimumCoresPerProcessor = 8;
        private readonly ISystemSettingsService m_systemSettings;
        private readonly IStaticValueRangeLookupStrategy m_staticLookup;
        private readonly IEnterpriseGroupsService m_enterpriseGroupsService;
        private readonly IAccountsService m_accountService;

        /// <summary>
        /// The database layer goes to the base class. The settings, lookup and enterprise groups
        /// services are checked with Ensure.ArgumentNotNull before they are stored.
        /// </summary>
        public LicenseEditPersistenceStrategy(IComplianceDatabaseLayer databaseLayer, 
			ISystemSettingsService systemSettings, 
			IStaticValueRangeLookupStrategy staticLookup,
			IEnterpriseGroupsService enterpriseGroupsService,
			IAccountsService accountService) : base(databaseLayer)
        {
            Ensure.ArgumentNotNull("system settings", systemSettings);
            Ensure.ArgumentNotNull("static lookup", staticLookup);
            Ensure.ArgumentNotNull("enterpriseGroupsService", enterpriseGroupsService);

            m_systemSettings = systemSettings;
            m_staticLookup = staticLookup;
            m_enterpriseGroupsService = enterpriseGroupsService;
            m_accountService = accountService;
        }
        
        /// <summary>
        /// This does nothing unless documents changed. Otherwise it loads the related-documents
        /// adapter for the license, replaces its document list with the helper's result for the
        /// posted changes, and adds it as a modified child so it is saved with the license.
        /// </summary>
        private void FillLicenseDocuments(LicensePropertyAdapter adapter, LicenseEditModel model)
        {
            if (model.DocumentChanges.HasChanges())
            {
                var commonHelper = new DocumentCommonHelper(this.DatabaseLayer);
                var relatedDocsPersistence = new LicenseRelatedDocumentsPersistence(this.DatabaseLayer);
                var docsPropertyAdapter = relatedDocsPersistence.GetRelatedDocuments(new int[] { adapter.LicenseID });
                docsPropertyAdapter.RelatedDocuments = commonHelper.RelatedDocuments(model.DocumentChanges, DocumentOwnerObjectType.License,  adapter.LicenseID);
                adapter.ModifiedChildPropertyAdapters.Add(docsPropertyAdapter);
            }
        }
        
        /// <summary>
        /// A refresh rereads the license and updates only the volatile parts of the existing model,
        /// using the single product that GetOnlyProduct picks.
        /// </summary>
        protected override void RefreshModelCore(LicenseEditModel model)
        {
            var persistence = new LicenseAdapterPersistence(this.DatabaseLayer);
            var pa = persistence.GetPropertyAdapter(0, model.SoftwareLicenseID); // Refreshing always needs to get the latest by using type = 0
            var product = GetOnlyProduct(pa);
            MapToModel_Volatile(pa, model, product);
        }

        protected override LicenseEditModel LoadEmptyCore(int? type)
        {
            var persistence = new LicenseAdapterPersistence(this.DatabaseLayer);
            // A null type loads an empty adapter for the Standard license mode.
            var pa = persistence.GetPropertyAdapter(type ?? (int)SoftwareLicenseModeEnum.Standard);
            var model = new LicenseEditModel();
            MapToModel(pa, model);

            return model;
        }
        
        /// <summary>
        /// Loads the license by key with type 0, maps it onto a new model, then adds its
        /// notifications.
        /// </summary>
        protected override LicenseEditModel LoadCore(int key)
        {
            var persistence = new LicenseAdapterPersistence(this.DatabaseLayer);
            var pa = persistence.GetPropertyAdapter(0, key);
            var model = new LicenseEditModel();

            MapToModel(pa, model);

            LoadNotifications(model);

            return model;
        }

        /// <summary>
        /// Sets the consumption-by-source data first, because the source flag depends on it. It
        /// then builds either the PVU region breakdowns or the ILMT peak breakdown, according to
        /// the flags.
        /// </summary>
        private void UpdateModel_ConsumptionByGrouping(LicenseEditModel model)
        {
            model.ConsumptionBySource = GetConsumptionBySource(model.SoftwareLicenseID);
            SetUpShouldRenderConsumptionBreakdownFlags(model);
            
            if (model.Compliance.EntitlementConsumptionSection.ShouldRenderConsumptionByRegion)
            {
                new PvuPeakConsumption(DatabaseLayer, model).Build();
                new PvuCurrentConsumption(DatabaseLayer, model).Build();
            }

            if (model.Compliance.EntitlementConsumptionSection.ShouldRenderConsumptionBySources)
            {
                new IlmtPeakConsumptionService(DatabaseLayer, model).Build();
            }
        }

        private void SetUpShouldRenderConsumptionBreakdownFlags(LicenseEditModel model)
        {
            // With PVU mode on and option 1, the region view is off. The source view is then on
            // only when ILMT consumption is above 0, and a null ConsumptionBySource leaves it off.
            // The two flags are never both true.
            var shouldRenderConsumptionByRegion = model.IsPvuModeEnabled &&
                                             (model.UseRights.RightsOnVirtualMachinesAndHosts != 1 || // VMs only
                                              model.UseRights.RightsOnVirtualMachinesAndHosts == null); // null means VMs only
            model.Compliance.EntitlementConsumptionSection.ShouldRenderConsumptionByRegion = shouldRenderConsumptionByRegion;
            model.Compliance.EntitlementConsumptionSection.ShouldRenderConsumptionBySources = !shouldRenderConsumptionByRegion &&
                                                                                              model.ConsumptionBySource?.ConsumedFromILMT > 0;
        }

        /// <summary>
        /// The callback runs once per loaded license. The first one creates the model with all
        /// keys; each later one is mapped into a temporary model and consolidated into the first.
        /// If no adapter is returned, the result is null.
        /// </summary>
        protected override LicenseEditModel LoadMultipleCore(int[] keys)
        {
            var persistence = new LicenseAdapterPersistence(this.DatabaseLayer);
            LicenseEditModel model = null;

            persistence.GetPropertyAdapter(pa =>
            {
                if (model == null)
                {
                    model = new LicenseEditModel(keys);
                    MapToModel(pa, model);
                }
                else
                {
                    var temp = new LicenseEditModel();
                    MapToModel(pa, temp);
                    base.ConsolidateModels(model, temp);
                }
            }, 0, keys);

            return model;
        }

        /// <summary>
        /// The adapter is created for the model's license type. DoSave maps the model onto it again
        /// for a single edit.
        /// </summary>
        protected override void CreateCore(LicenseEditModel model)
        {
            var persistence = new LicenseAdapterPersistence(this.DatabaseLayer);
            var adapter = persistence.GetPropertyAdapter(model.SoftwareLicenseTypeID);

            MapToAdapter(model, adapter);

            DoSave(persistence, model, adapter);
        }

		private void UpdateDocuments(int LicenseId, LicenseEditModel model)
		{
            var commonHelper = new DocumentCommonHelper(this.DatabaseLayer);
            commonHelper.UpdateDocuments(model.DocumentChanges, DocumentOwnerObjectType.License, LicenseId);
        }
                
        protected override void UpdateCore(int key, LicenseEditModel model)
        {
            var persistence = new LicenseAdapterPersistence(this.DatabaseLayer);

            // Only an explicit true for IsMultiEdit uses the model's ID list; otherwise just the
            // given key is used.
            int[] keys = model.IsMultiEdit == true ? model.Ids : new int[] {key};

            var adapter = persistence.GetPropertyAdapter(0, keys); // for update, always get the latest

            // This model mirrors the stored license. It is the baseline for the rights check, for
            // the fields kept by ProcessModelForUpdate, for detecting a type change and for the
            // concurrency merge.
            var stored = new LicenseEditModel();
            MapToModel(adapter, stored);

            // Allocation rights matter only for read-only licenses. A writable license is always
            // allowed, and a read-only one needs the CMLicenseAlloc modify right.
            bool hasAllocRights = stored.IsReadOnly && ComplianceRights.HasAccess("CMLicenseAlloc", new string[] { "modify" });

            EnsureAllowed(!stored.IsReadOnly ? true : hasAllocRights);

            // A read-only license with allocation rights saves only its consumption allocations;
            // the license record itself is not written.
            if (hasAllocRights)
            {
                this.SaveOnlyAllocations(model);
                return;
            }

            ProcessModelForUpdate(model, stored);

            // A license type change is handled only for single edits. It resets the properties and
            // synchronizes the database before the merge and save.
            if (model.LicenseType != stored.LicenseType && model.IsMultiEdit == false)
            {
                ChangeLicenseType(stored, model);
            }

            List<ConcurrencyConflict> conflicts;

            // The posted model is both the merge target and the incoming side, with the stored
            // model as the base. Any conflict throws instead of saving.
            if (this.Concurrency.TryMerge(model, model, stored, out conflicts))
            {
                DoSave(persistence, model, adapter, keys);
            }
            else
            {
                throw new NotSupportedException("Handling of concurrency conflicts is not supported."); // batch import uses concurrency to show a message, hence this
            }

        }
        
        /// <summary>
        /// Make sure we initialize right properties and keys
        /// The ones derived from the grid's property initialization and overrides are persisted as null
        /// </summary>
        private void ChangeLicenseType(LicenseEditModel oldModel, LicenseEditModel newModel)
        {
            // reset all appropriate properties to new state
            var emptyModel = this.LoadEmpty(newModel.LicenseType);

            // LicenseTypeID is aligned with the new LicenseType before the reset, so the later
            // mapping to the adapter uses the new type.
            newModel.LicenseTypeID = newModel.LicenseType;

            this.ResetModelProperties(oldModel, newModel, emptyModel, null, newModel, oldModel, 0); // this removes the old properties and merges new

            this.DatabaseLayer.Procedures.SoftwareLicensePropertiesSynchronizeOnLicenseTypeChange(newModel.SoftwareLicenseID, newModel.LicenseType); // clear old props from database
        }

        /// <summary>
        /// Overrides posted values with stored ones for fields the client may not change.
        /// </summary>
        private static void ProcessModelForUpdate(LicenseEditModel newModel, LicenseEditModel oldModel)
        {
            if (newModel.CopyVersionEdition)
            {
                // If it's a copy license, retain old version and edition
                newModel.Version = oldModel.Version;
                newModel.Edition = oldModel.Edition;
            }

            if (newModel.LicenseTypeID != (int)SoftwareLicenseModeEnum.UserProvided)
            {
                // manual override is manually editable only by user-provided licenses
                newModel.ManuallySetComplianceStatus = oldModel.ManuallySetComplianceStatus;
            }
        }

        /// <summary>
        /// For a single edit the order matters. UpdateLicenseKeys may null the adapter's key, so it
        /// runs before SaveUnsafe. Every later step relies on the ID returned by the save, which
        /// for a create is the new license's ID.
        /// </summary>
        protected virtual void DoSave(LicenseAdapterPersistence legacyPersistence, LicenseEditModel model, LicensePropertyAdapter adapter, params int[] keys)
        {
            if (model.IsMultiEdit == false)
            {
                MapToAdapter(model, adapter);
                UpdateApplicationsPre(model, adapter);
                UpdateLicenseKeys(model, adapter);
                
                model.SoftwareLicenseID = legacyPersistence.SaveUnsafe(ref adapter, keys);

                UpdateSoftwareProducts(model, adapter);

                UpdateApplicationsPost(model, adapter);
                UpdatePurchases(model);
                UpdateUserConsumption(model);
                UpdateComputerConsumption(model);
                UpdateOracleInstanceConsumption(model);
                UpdateOracleUserConsumption(model);
                UpdateContracts(model);
                UpdateNotifications(model);
                UpdateDocuments(model.SoftwareLicenseID, model);
                UpdateEnterpriseGroupAssignments(model);
                UpdateInheritanceRules(model);
                UpdateExemptionByDeviceRole(model);
                UpdateCALUserConsumption(model);
                UpdateCALDeviceConsumption(model);
                UpdateSoftwareLicenseCloudProviders(model);
            }
            else
            {
                // For multi-edit, each stored license is mapped to its own model, the consolidated
                // changes are applied to it, and it is mapped back to that license's adapter. None
                // of the related-table updates from the single-edit branch run here.
                model.SoftwareLicenseID = legacyPersistence.SaveUnsafe(pa =>
                {
                    var single = new LicenseEditModel();
                    MapToModel(pa, single);
                    UpdateFromConsolidatedModel(model, single);
                    MapToAdapter(single, pa);
                }, ref adapter, keys);
            }
        }

        /// <summary>
        /// Choosing any cloud provider removes all specific provider rows. Otherwise, when a
        /// provider list was posted, the stored set is replaced by the selected ones. With a null
        /// list and the any-provider option off, nothing changes.
        /// </summary>
        private void UpdateSoftwareLicenseCloudProviders(LicenseEditModel model)
        {
            if (model.UseRights.HostedLocationOptions.AnyCloudServiceProviders)
            {
                this.DatabaseLayer.SoftwareLicenseCloudServiceProvider.RemoveAllBySoftwareLicenseID(model.SoftwareLicenseID);
            }
            else if (model.UseRights.HostedLocationOptions.CloudHostingProviders != null)
            {
                var cloudServiceProviders = model.UseRights.HostedLocationOptions.CloudHostingProviders;
                var dbCloudServiceProviders = new SoftwareLicenseCloudServiceProviderCollection();

                foreach (var item in cloudServiceProviders)
                {
                    if (item.Selected)
                    {
                        dbCloudServiceProviders.Add(new SoftwareLicenseCloudServiceProvider
                        {
                            SoftwareLicenseID = model.SoftwareLicenseID,
                            CloudServiceProviderID = item.CloudServiceProviderID,
                        });
                    }
                }

                this.DatabaseLayer.SoftwareLicenseCloudServiceProvider.ReplaceSubsetBySoftwareLicenseID(model.SoftwareLicenseID, dbCloudServiceProviders);
            }
        }

        /// <summary>
        /// Runs a stored procedure with the saved license ID after the other updates.
        /// </summary>
        private void UpdateInheritanceRules(LicenseEditModel model)
        {
            this.Session.ExecuteProcedure("UpdateLicenseWithInheritanceRulesBySoftwareLicenseID", new object[]{ model.SoftwareLicenseID });
        }
        
        /// <summary>
        /// This returns at once when the rule type is unchanged. Otherwise it clears the key
        /// storage of every rule type other than the new one. For example, switching to SingleKey
        /// clears the title license key values, the allocation key links and the key rows, but
        /// keeps the adapter's LicenseKey.
        /// </summary>
        private void UpdateLicenseKeys(LicenseEditModel model, LicensePropertyAdapter adapter)
        {
            if (model.RuleType == model.RuleTypeID)
            {
                return;
            }
                
            if (model.RuleTypeID != (int) LicenseRuleTypeEnum.SingleKey)
            {
                adapter.LicenseKey = null;
            }
            if (model.RuleTypeID != (int)LicenseRuleTypeEnum.MatchingKeys)
            {
                var stCol = this.DatabaseLayer.SoftwareTitleLicense.GetAllBySoftwareLicenseID(model.SoftwareLicenseID);
                foreach (var item in stCol)
                {
                    item.LicenseKeyValueNullable = null;
                }
                this.DatabaseLayer.SoftwareTitleLicense.SaveAll(stCol);
            }
            if (model.RuleTypeID != (int)LicenseRuleTypeEnum.MultipleKeys) // no license key in PAs, just remove stuff here
            {
                var saCol = this.DatabaseLayer.SoftwareLicenseAllocation.GetAllBySoftwareLicenseID(model.SoftwareLicenseID);
                foreach (var item in saCol)
                {
                    item.SoftwareLicenseKeyIDNullable = null;
                }
                this.DatabaseLayer.SoftwareLicenseAllocation.SaveAll(saCol);

                this.DatabaseLayer.SoftwareLicenseKey.RemoveAllBySoftwareLicenseID(model.SoftwareLicenseID);
            }
        }

        /// <summary>
        /// Used when a read-only license is updated by a user with allocation rights. It runs the
        /// same consumption updates, in the same order, as DoSave.
        /// </summary>
        private void SaveOnlyAllocations(LicenseEditModel model)
        {
            // note that this *always generates* allocs - no choice here
            UpdateUserConsumption(model);
            UpdateComputerConsumption(model);
            UpdateOracleInstanceConsumption(model);
            UpdateOracleUserConsumption(model);
            UpdateCALUserConsumption(model);
            UpdateCALDeviceConsumption(model);
        }

        /// <summary>
        /// This does nothing without changes. Counts are keyed by lower-cased user name, so two
        /// posted users that differ only by case make ToDictionary throw.
        /// </summary>
        protected void UpdateOracleUserConsumption(LicenseEditModel model)
        {
            if (model.OracleUserConsumption.HasChanges())
            {
                using (var transaction = this.Session.DoTransaction())
                {
                    // The OAUDU license type queries the application-user function instead of the
                    // instance-user function.
                    var tableName = "dbo.OracleInstanceUserByLicenseID({0})";

                    if (model.SoftwareLicenseTypeID == (int)SoftwareLicenseModeEnum.OAUDU)
                    {
                        tableName = "dbo.OracleApplicationUserByLicenseID({0})";
                    }

                    // Update OracleInstanceUserModel
                    var consumedCount = model.OracleUserConsumption.GetAll()
                        .ToDictionary(o => o.OracleUser.ToLower(), o => o.CountConsumed);

                    // The query for OracleInstanceUserModel is pointed at the chosen table
                    // function, with the license ID as its argument.
                    this.Session.OverrideTableName<OracleInstanceUserModel>(tableName, model.SoftwareLicenseID);

                    // Both sides are lower-cased, so users match regardless of case. The lookup
                    // groups the rows per user, because one user can appear on several instances.
                    var lookupOracleUsers = (from iu
                        in this.Session.Query<OracleInstanceUserModel>()
                        where consumedCount.Keys.Contains(iu.OracleUser.ToLower())
                        select iu).ToLookup(l => l.OracleUser.ToLower());

                    var dbInstanceUsers = new InstanceUserCollection();

                    foreach (var oracleUser in consumedCount.Keys)
                    {
                        lookupOracleUsers[oracleUser].ToList()
                            .ForEach(u =>
                            {
                                // One InstanceUser is written for each matching database row, with
                                // the posted count (null becomes 0) and the row's other values
                                // copied. Posted users with no matching row produce nothing.
                                dbInstanceUsers.Add(new InstanceUser
                                {
                                    LicenseUserID = u.PrimaryKey.LicenseUserID,
                                    InstanceID = u.PrimaryKey.InstanceID,
                                    Quantity = consumedCount[oracleUser] ?? 0,
                                    AccountStatusNullable = u.AccountStatus,
                                    CreationDateNullable = u.CreationDate,
                                    LastLogonDateNullable = u.LastLogonDate,
                                    TempTablespaceNullable = u.TempTablespace,
                                    IsManualUser = u.IsManualUser,
                                    ModifyState = DatabaseObject.ModifyStates.ModifiedNotProcessed
                                });
                            });
                    }

                    this.DatabaseLayer.InstanceUser.SaveAll(dbInstanceUsers);

                    // The saved rows are committed explicitly before the transaction scope ends.
                    this.Session.ExplicitCommitTransaction();
                }
            }
        }
    }
}
