/*
 * Loads, creates, updates and deletes asset records for the asset edit form by translating between
 * AssetsEditModel and the AssetPropertyAdapter objects produced by AssetPersistence. Reads go from
 * adapter to model through MapToModel. Writes go from model to adapter through MapToAdapter inside
 * DoSave, after which purchase-order, contract, sub-asset and document links are written against
 * the saved asset id. Multi-edit loads and saves work per asset through adapter callbacks, either
 * consolidating asset values into one model or splitting the shared model back out. Linking an
 * asset to an inventory computer goes through the LinkInventory, UnlinkInventory and
 * CreateAssetFromInventory helpers, which skip virtual machines when the tenant's VM-follows-host
 * setting is on.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using DevExpress.Xpo;
using Welrotec.Web.Core;
using Welrotec.Web.Core.Models;
using Welrotec.Web.Core.Persistence;
using Welrotec.Web.Data.ViewModels;
using Welrotec.Web.Logic.Services.EnterpriseGroups;
using Welrotec.Web.Logic.Services.SystemSettings;
using GalveTix.Compliance;
using GalveTix.Compliance.Database.API;
using GalveTix.Compliance.Logic.Core.API;
using GalveTix.Compliance.Logic.Core.Impl;
using GalveTix.Compliance.Security.Common;
using GalveTix.Database.API;

namespace Welrotec.Web.Logic.Persistence
{
    /// <summary>
    /// The persistence strategy for assets.
    /// </summary>
    public class AssetEditPersistenceStrategy : DynamicPersistenceStrategy<AssetsEditModel>
    {
        /// <summary>
        /// Supplies the operator time-zone conversion for creation and update dates and the default
        /// currency-rate thunk used when writing currency values to the adapter.
        /// </summary>
        private ISystemSettingsService m_systemSettings;
        /// <summary>
        /// Used only to look up the localized category path; when it returns null the adapter's own
        /// path is kept.
        /// </summary>
        private IEnterpriseGroupsService m_enterpriseGroupsService;
      

        /// <summary>
        /// The database layer is handed to the base class; the two services are checked with Ensure
        /// and kept for the mapping methods.
        /// </summary>
        public AssetEditPersistenceStrategy(IComplianceDatabaseLayer databaseLayer, ISystemSettingsService systemSettings, IEnterpriseGroupsService enterpriseGroupsService)
            : base(databaseLayer)
        {
            Ensure.ArgumentNotNull("system settings", systemSettings);
            Ensure.ArgumentNotNull("enterpriseGroupsService", enterpriseGroupsService);

            m_systemSettings = systemSettings;
            m_enterpriseGroupsService = enterpriseGroupsService;
           
        }

        #region Base Implementation

        /// <summary>
        /// An empty key array yields an adapter for an asset that has no id yet. The type is
        /// written to the adapter as well as to the model because MapToModel copies AssetTypeId
        /// back from the adapter, so a type set only on the model would be overwritten. Example:
        /// type 12 leaves AssetTypeId at 12 after mapping, which also selects the managed-type
        /// branch for the electronic inventory date.
        /// </summary>
        protected override AssetsEditModel LoadEmptyCore(int? type)
        {
            var assetService = new AssetPersistence(DatabaseLayer);
            AssetPropertyAdapter adapter = assetService.GetPropertyAdapter(new int[0]);
            var model = new AssetsEditModel();
            if (type != null)
            {
                model.AssetTypeId = (int)type;
                adapter.AssetTypeID = (int)type;
            }

            MapToModel(adapter, model);
            return model;
        }

        /// <summary>
        /// Loads the single asset identified by key and maps every adapter field, including
        /// volatile lookups and custom properties, into a fresh model.
        /// </summary>
        protected override AssetsEditModel LoadCore(int key)
        {
            var assetService = new AssetPersistence(DatabaseLayer);
            var adapter = assetService.GetPropertyAdapter(new[] { key });
            var model = new AssetsEditModel();
            MapToModel(adapter, model);

            return model;
        }

        /// <summary>
        /// GetPropertyAdapter invokes the callback once per asset. The first adapter seeds a model
        /// that carries all the keys, and each later one is mapped into a throwaway model and
        /// merged into the first by ConsolidateModels. If the callback never runs, null is
        /// returned.
        /// </summary>
        protected override AssetsEditModel LoadMultipleCore(int[] keys)
        {
            // this must be done through an adapter

            var assetService = new AssetPersistence(DatabaseLayer);

            // Stays null until the first adapter arrives, which is how the callback tells the
            // first asset from the rest.
            AssetsEditModel model = null;

            assetService.GetPropertyAdapter(
                pa =>
                {
                    if (model == null)
                    {
                        model = new AssetsEditModel(keys);
                        MapToModel(pa, model);
                    }
                    else
                    {
                        // Each later asset is mapped on its own so that ConsolidateModels can
                        // compare its values with the accumulated model.
                        var tempModel = new AssetsEditModel();
                        MapToModel(pa, tempModel);
                        ConsolidateModels(model, tempModel);
                    }
                }
                ,
                keys);

            return model;
        }

        /// <summary>
        /// There are two paths. With a nonzero linked computer id, the asset is created from that
        /// inventory computer by a stored procedure and then overwritten with the model's values.
        /// Otherwise a brand-new asset is saved inside a session transaction.
        /// </summary>
        protected override void CreateCore(AssetsEditModel model)
        {
            //if you  want to link to an inventory, first we need to check if this inventory is already linked somewhere.
            if (model.LinkedComputerId != null && (model.LinkedComputerId != 0 || !model.LinkedComputerId.HasValue))
            {
                // Unlinks the computer from any current asset before an asset is created from it,
                // as the comment above requires.
                UnlinkInventory((int)model.LinkedComputerId);
                // CreateAssetFromInventory skips the computer when it is a VM and the
                // VM-follows-host setting is on; in that case no asset is created here.
                CreateAssetFromInventory(new[] { (int)model.LinkedComputerId }, model.AssetTypeId, model);

                //now we need to get the assetId created for this inventory, remember that for each inventory we create one asset, but if the inventory is linked 
                //but not to an asset, the creatAssetFromInventory does nt save the changes, so we've got to take in mind that inventory to define the assetid;

                var linkedComputer = DatabaseLayer.ComplianceComputer.GetByID((int)model.LinkedComputerId);
                // The asset id is read back from the computer after the procedure. When the
                // computer is missing or its AssetID is 0, none of the model's values are saved.
                if (linkedComputer != null && linkedComputer.AssetID > 0)
                {
                    var lastAssetPropertyAdapter = new AssetPersistence(DatabaseLayer);
                    // Loads the asset now linked to the computer, stamps its id onto the model and
                    // saves the model's edited values over it; the id returned by DoSave becomes
                    // the model's AssetId.
                    var assetProperty = lastAssetPropertyAdapter.GetPropertyAdapter(new[] { linkedComputer.AssetID });
                    model.AssetId = linkedComputer.AssetID;
                    MapToAdapter(model, assetProperty);
                    model.AssetId = DoSave(lastAssetPropertyAdapter, assetProperty, model, new[] { model.AssetId });
                }
            }
            else
            {
                // The session transaction is committed explicitly only after DoSave returns, so an
                // exception from the save leaves it uncommitted.
                using (var transaction = Session.DoTransaction(IsolationLevel.Unspecified, false))
                {
                    var assetService = new AssetPersistence(DatabaseLayer);
                    // Empty keys give an adapter for a new asset.
                    var adapter = assetService.GetPropertyAdapter(new int[0]);
                    MapToAdapter(model, adapter);
                    //Generated New Assets Do not have any documents' features, so there is no need to fill all the documents from there. Documents are going to be added after the creation of Asset.

                    model.AssetId = DoSave(assetService, adapter, model, new int[1]);
                    Session.ExplicitCommitTransaction();
                }
            }
        }
        #region "Helper Methods"

        /// <summary>
        /// Applies the model's pending document changes to the documents owned by the asset. DoSave
        /// calls it after the save, so the asset id is known.
        /// </summary>
        private void UpdateDocuments(int AssetId, AssetsEditModel model)
        {
            DocumentCommonHelper docHelper = new DocumentCommonHelper(DatabaseLayer);
            docHelper.UpdateDocuments(model.DocumentChanges, DocumentOwnerObjectType.Asset, AssetId);
        }

        /// <summary>
        /// LinkInventory to an asset
        /// </summary>
        /// <param name="complianceComputerID"> Inventory identifier.</param>
        /// <param name="assetID"> Asset identifier</param>
        public void LinkInventory(int complianceComputerID, int assetID)
        {
            // An unknown asset id makes the call a no-op.
            if (DatabaseLayer.Asset.GetByID(assetID) == null)
            {
                return;
            }

            // Merge starts as true and is cleared by each condition below that rules linking out.
            bool merge = true;

            using (var transaction = DatabaseLayer.DoTransaction())
            {
                // With the VM-follows-host setting on, a VM inventory is never linked here.
                if (GetVmsFollowHostToRegistered() && IsInventoryVM(complianceComputerID))
                {
                    merge = false;
                }

                var complianceComputer = DatabaseLayer.ComplianceComputer.GetByID(complianceComputerID);

                // There is nothing to do when the computer is missing or already points at this
                // asset.
                if (complianceComputer == null || assetID == complianceComputer.AssetID)
                {
                    merge = false;
                }

                if (merge)
                {
                    // If the asset already owns a computer record, the new computer is merged into
                    // it through a one-item match collection instead of being attached directly.
                    if (DatabaseLayer.ComplianceComputer.GetAllByAssetID(assetID).Any())
                    {
                        // Merge the computers if the asset is already attached to a computer
                        var computerAssetMatchService = new AssetPersistence(DatabaseLayer);
                        var computerAssetMatch = new ComputerAssetMatch
                        {
                            AssetID = assetID,
                            NewComputerID = complianceComputerID
                        };

                        var computerAssetMatchCollection = new ComputerAssetMatchCollection
                        {
                            computerAssetMatch
                        };

                        // The merge itself is carried out by AssetPersistence within the
                        // transaction opened above.
                        computerAssetMatchService.MergeComplianceComputers(computerAssetMatchCollection);
                    }
                    else
                    {
                        // Attach the asset to the computer
                        // Changing the compliancecomputer status to "InventoriedAndLicensed"
                        complianceComputer.AssetID = assetID;
                        complianceComputer.ComplianceComputerStatusID = 1;
                        DatabaseLayer.ComplianceComputer.Save(complianceComputer);
                    }
                    // The commit is reached only on the merge path. When merge is false, the
                    // transaction is disposed without a commit, and only reads were made before
                    // that point.
                    DatabaseLayer.CommitTransaction();
                }
            }
        }

        /// <summary>
        /// Checks if the setting for making VMs follow host to Registered is true
        /// </summary>
        private bool GetVmsFollowHostToRegistered()
        {
            // Reads tenant setting 40. Only the exact string "1" counts as enabled; any other
            // value counts as off.
            ComplianceTenantSetting complianceTenantSetting = DatabaseLayer.ComplianceTenantSetting.GetBySettingNameID(40);
            var vmsFollowHostToRegistered = false;
            vmsFollowHostToRegistered = (complianceTenantSetting.SettingValue == "1");

            return vmsFollowHostToRegistered;
        }

        /// <summary>
        /// Checks if the inventory is a virtual machine
        /// </summary>
        private bool IsInventoryVM(int complianceComputerId)
        {
            // A missing computer is reported as not a VM; only ComplianceComputerTypeID 3 is
            // treated as one.
            var complianceComputer = DatabaseLayer.ComplianceComputer.GetByID(complianceComputerId);
            var isVm = false;

            if (complianceComputer != null)
            {
                if (complianceComputer.ComplianceComputerTypeID == 3)
                {
                    isVm = true;
                }
            }
            return isVm;
        }

        /// <summary>
        /// Bulk linking. With the setting on, matches whose new computer is a VM are dropped, and
        /// the remaining matches are merged by AssetPersistence in one call. An empty result skips
        /// the call. Unlike the single-computer overload, no transaction is opened here.
        /// </summary>
        public void LinkInventory(ComputerAssetMatchCollection matchCollection)
        {
            var allowedMatches = new ComputerAssetMatchCollection();

            if (GetVmsFollowHostToRegistered())
            {
                foreach (var match in matchCollection)
                {
                    // Each match costs one computer read to test for a VM.
                    if (!IsInventoryVM(match.NewComputerID))
                    {
                        allowedMatches.Add(match);
                    }
                }
            }
            else
            {
                // Without the setting, the caller's collection is used as is rather than copied.
                allowedMatches = matchCollection;
            }

            if (allowedMatches.Count() > 0)
            {
                var computerAssetMatchService = new AssetPersistence(DatabaseLayer);
                computerAssetMatchService.MergeComplianceComputers(allowedMatches);
            }
        }

        /// <summary>
        /// Delegates to AssetPersistence.UnlinkComputer for one computer; the overload below passes
        /// many ids in one call.
        /// </summary>
        public void UnlinkInventory(int computerID)
        {
            var assetPersitence = new AssetPersistence(DatabaseLayer);
            assetPersitence.UnlinkComputer(computerID);
        }

        public void UnlinkInventory(int[] computerIDs)
        {
            var assetPersitence = new AssetPersistence(DatabaseLayer);
            assetPersitence.UnlinkComputer(computerIDs);
        }

        /// <summary>
        /// Creates assets from inventory computers through a stored procedure. The user name comes
        /// from the model's CreatedBy when supplied, otherwise from the current compliance
        /// identity, and it is passed as both the creating and the updating user. A null asset type
        /// falls back to 1. Example: ids {5, 9}, with 9 a VM and the setting on, sends only {5}; if
        /// nothing remains, the procedure is not called.
        /// </summary>
        public void CreateAssetFromInventory(int[] computerIDs, int? assetType, AssetsEditModel model = null)
        {
            var userName = string.Empty;

            if (model != null && model.CreatedBy != null)
            {
                userName = model.CreatedBy;
            }
            else
            {
                userName = ComplianceIdentity.Current.Name;
            }

            if (assetType == null)
            {
                assetType = 1;
            }

            var computersToUpdate = new List<int>();

            if (GetVmsFollowHostToRegistered())
            {
                foreach (var computerId in computerIDs)
                {
                    if (!IsInventoryVM(computerId))
                    {
                        computersToUpdate.Add(computerId);
                    }
                }
            }
            else
            {
                computersToUpdate = computerIDs.ToList();
            }

            if (computersToUpdate.Count() > 0)
            {
                DatabaseLayer.Procedures.ComplianceComputerCreateAssetByComputerIDs(computersToUpdate.ToArray(), (int)assetType, userName, userName);
            }
        }
#endregion

        /// <summary>
        /// Saves an edit of one asset, or of model.Ids in multi-edit, inside a session transaction,
        /// then adjusts inventory links after the commit. The current database state is mapped into
        /// dbAssetModel to check write access, to detect a change of linked computer and to serve
        /// as the base for the concurrency merge.
        /// </summary>
        protected override void UpdateCore(int key, AssetsEditModel model)
        {
            bool linkedComputerHasChanged = false;
            int? oldLinkedComputerId = null;
            using (var transaction = Session.DoTransaction(IsolationLevel.Unspecified, false))
            {
                var assetService = new AssetPersistence(DatabaseLayer);

                // Multi-edit loads all selected ids into one adapter; otherwise only key is used.
                int[] ids = model.IsMultiEdit ? model.Ids : new[] { key };

                var adapter = assetService.GetPropertyAdapter(ids);
                adapter.ModifiedProperties = model.ModifiedProperties;

                var dbAssetModel = new AssetsEditModel();
                MapToModel(adapter, dbAssetModel);
                // Stops the update through EnsureAllowed when the stored asset is read-only,
                // meaning the adapter did not grant read-write access.
                EnsureAllowed(!dbAssetModel.IsReadOnly);

                // earlier we had a single persitance strategy handling either multi or single edit.
                // while introducing multi edit the single adapter is inadequate to do all the stuff, thus another adapter
                //is used for multiedit. Other adpater is also used in IAssetsPersistence to do the load operation on dynamic
                // multiedit.
                if (model.LinkedComputerId != null)
                {
                    // A new, different linked computer flags a change and records the previously
                    // stored computer, if any, for unlinking. Example: stored 7 and model 9 give
                    // changed true and old 7; stored null and model 9 give changed true and old
                    // null.
                    if (dbAssetModel.LinkedComputerId != model.LinkedComputerId
                        || (dbAssetModel.LinkedComputerId == null) != (model.LinkedComputerId == null))
                    {
                        linkedComputerHasChanged = true;
                        oldLinkedComputerId = dbAssetModel.LinkedComputerId != null ? (int?)dbAssetModel.LinkedComputerId.Value : null;
                    }
                }
                else if (model.LinkedComputerId == null && dbAssetModel.LinkedComputerId != null)
                {
                    // Clearing the link in the model only records the old computer for unlinking;
                    // nothing is linked afterwards.
                    oldLinkedComputerId = (int?)dbAssetModel.LinkedComputerId.Value;
                }

                List<ConcurrencyConflict> mergeConflicts;

                // The model is passed as both the edited and the original value, with the stored
                // model as the database value. A failed merge aborts with NotSupportedException,
                // and the transaction is not committed.
                if (Concurrency.TryMerge(model, model, dbAssetModel, out mergeConflicts))
                {
                    // DoSave receives the same ids, so a multi-edit save reaches every selected
                    // asset.
                    DoSave(assetService, adapter, model, ids);

                    Session.ExplicitCommitTransaction();
                }
                else
                {
                    throw new NotSupportedException("Handling of concurrency conflicts is not supported.");
                }
            }


            // Link changes run after the commit, each through its own helper, so they are not part
            // of the asset-save transaction.
            if (oldLinkedComputerId != null)
            {
                UnlinkInventory((int)oldLinkedComputerId);
            }

            if (linkedComputerHasChanged)
            {
                // The new computer is detached from whatever asset holds it before LinkInventory
                // attaches it to this asset.
                UnlinkInventory(model.LinkedComputerId.Value);

                if (oldLinkedComputerId != null)
                {
                    UnlinkInventory((int)oldLinkedComputerId);
                }

                // LinkInventory can still decline, for example when the computer is a VM and the
                // setting is on, or when the asset is not found.
                LinkInventory(model.LinkedComputerId.Value, model.AssetId);
            }
        }

        /// <summary>
        /// Performs the legacy save plus the link updates that need the final asset id. For a
        /// single asset, the model is mapped, Save writes it and returns the id, and the
        /// purchase-order, contract and sub-asset links are then updated, because they key on
        /// model.AssetId. For multi-edit, Save calls back once per asset: that asset's stored
        /// values are loaded into a temporary model, combined with the consolidated model, mapped
        /// back and linked individually. Document updates run last, for model.AssetId.
        /// </summary>
        private int DoSave(AssetPersistence legacyPersistence, AssetPropertyAdapter adapter, AssetsEditModel model, int[] keys)
        {
            if (!model.IsMultiEdit)
            {
                MapToAdapter(model, adapter);
                FillAssetDocuments(adapter, model);
                // Save may replace the adapter instance through the ref parameter.
                model.AssetId = legacyPersistence.Save(ref adapter, keys);
                UpdateAssetPurchaseOrderLink(model);
                UpdateAssetContractLink(model);
                UpdateAssetToSubassetsLink(model);
            }
            else
            {
                model.AssetId = legacyPersistence.Save(singleObjectPropertyAdapter =>
                {
                    var tempModel = new AssetsEditModel();
                    MapToModel(singleObjectPropertyAdapter, tempModel);

                    // UpdateFromConsolidatedModel combines the shared multi-edit model with this
                    // asset's temporary model, so each asset is written from its own temporary
                    // model.
                    UpdateFromConsolidatedModel(model, tempModel);
                    MapToAdapter(tempModel, singleObjectPropertyAdapter);
                    FillAssetDocuments(singleObjectPropertyAdapter, tempModel);
                    //Only for Dynamic MultiEdit
                    UpdateAssetPurchaseOrderLink(tempModel);
                    UpdateAssetContractLink(tempModel);
                    UpdateAssetToSubassetsLink(tempModel);
                }, ref adapter, keys);
            }

            // Runs on both paths, using the id left on the model by Save.
            UpdateDocuments(model.AssetId, model);
            return model.AssetId;
        }

        /// <summary>
        /// Removals are sent before additions, each as one procedure call covering all affected
        /// purchase-order lines; an empty list skips its call.
        /// </summary>
        private void UpdateAssetPurchaseOrderLink(AssetsEditModel model)
        {
            if (model.AssociatedPurchases.HasChanges())
            {
                // procedures

                var added = model.AssociatedPurchases.Added.ToArray();
                var removed = model.AssociatedPurchases.Removed.ToArray();

                if (removed.Count() > 0)
                {
                    DatabaseLayer.Procedures.AssetPurchaseOrderUnlinkAnAssetFromManyPOLines(model.AssetId, removed);
                }

                if (added.Count() > 0)
                {
                    DatabaseLayer.Procedures.AssetPurchaseOrderLinkAnAssetToManyPOLines(model.AssetId, added);
                }
            }
        }

        private void UpdateAssetContractLink(AssetsEditModel model)
        {
            if (model.AssociatedContracts.HasChanges())
            {
                // All contract changes are serialized to XML and handed to a single stored
                // procedure keyed by the asset id.
                Session.ExecuteProcedure("AssetContractPaymentScheduleUpdateByTreeGrid", model.AssetId, model.AssociatedContracts.ToXml());
            }
        }

        /// <summary>
        /// Sub-asset changes are applied by editing the child assets. Removed children get their
        /// parent link cleared, added children get this asset as parent, and all edited rows are
        /// saved together in one SaveAll call.
        /// </summary>
        private void UpdateAssetToSubassetsLink(AssetsEditModel model)
        {
            if (model.SubAssets.HasChanges())
            {
                var assets = new AssetCollection();

                // first we update the removed

                var removedAssets = model.SubAssets.Removed.ToArray();

                if (removedAssets.Count() > 0)
                {
                    // The child rows are loaded so that only their parent field is changed before
                    // saving.
                    var removed = DatabaseLayer.Procedures.AssetGetMany(removedAssets);
                    foreach (var asset in removed)
                    {
                        asset.IsParentAssetIDNull = true;
                        assets.Add(asset);
                    }
                }

                // then the added

                var addedAssets = model.SubAssets.Added.ToArray();

                if (addedAssets.Count() > 0)
                {
                    var added = DatabaseLayer.Procedures.AssetGetMany(addedAssets);
                    foreach (var asset in added)
                    {
                        // model.AssetId must already hold the saved id, which is why DoSave calls
                        // this after Save.
                        asset.ParentAssetID = model.AssetId;
                        assets.Add(asset);
                    }
                }

                // then we save the changed
                DatabaseLayer.Asset.SaveAll(assets);
            }
        }

        /// <summary>
        /// Deletion goes through AssetPersistence.DeleteByAssetIDs; DeleteMultiple below passes
        /// many ids in one call.
        /// </summary>
        protected override void DeleteCore(int key)
        {
            var service = new AssetPersistence(DatabaseLayer);
            service.DeleteByAssetIDs(new[] { key });
        }

        public void DeleteMultiple(int[] assetIds)
        {
            var service = new AssetPersistence(DatabaseLayer);
            service.DeleteByAssetIDs(assetIds);
        }

        #region "Private Methods"

        private void LoadNotifications(AssetsEditModel model)
        {
        }

        /// <summary>
        /// Fills inventory-derived fields from a computer adapter; the parameter order is the
        /// reverse of the asset overload. Electronic_Created_By is set only when an inventory date
        /// exists, and the calculated and last-logged-on users only when present.
        /// </summary>
        private void MapToModel(AssetsEditModel model, ComputerPropertyAdapter computerAdapter)
        {
            model.LinkedComputerId = computerAdapter.ComplianceComputerID;
            model.SerialNumber = computerAdapter.SerialNumber;
            model.Manufacturer = computerAdapter.Manufacturer;
            model.AssetModel = computerAdapter.ModelNo.ToString();
            model.Electronic = computerAdapter.InventoryDate;

            if (model.Electronic != null)
            {
                model.Electronic_Created_By = computerAdapter.CreationUser;
            }

            model.CategoryGroupExID = computerAdapter.Category.GroupExID;
            // The localized path from the enterprise groups service wins, and the adapter's path
            // is the fallback when that returns null.
            model.CategoryPath = m_enterpriseGroupsService.GetGroupExPathI18N(computerAdapter.Category.GroupID) ?? computerAdapter.Category.Path;

            model.EnterpriseGroups.CorporateUnitGroupExID = computerAdapter.Department.GroupExID;
            model.EnterpriseGroups.CorporateUnitPath = computerAdapter.Department.Path;

            model.EnterpriseGroups.CostCenterGroupExID = computerAdapter.CostCenter.GroupExID;
            model.EnterpriseGroups.CostCenterPath = computerAdapter.CostCenter.Path;

            model.EnterpriseGroups.LocationGroupExID = computerAdapter.Location.GroupExID;
            model.EnterpriseGroups.LocationPath = computerAdapter.Location.Path;

            model.EnterpriseGroups.AssignedId = computerAdapter.AssignedUser.ComplianceUserID;
            model.EnterpriseGroups.Assigned = computerAdapter.AssignedUser.UserName;

            if (computerAdapter.CalculatedUser != null)
            {
                model.Calculated = computerAdapter.CalculatedUser.UserName;
            }

            if (computerAdapter.LastLoggedOnUser != null)
            {
                model.LastLoggedOn = computerAdapter.LastLoggedOnUser.UserName;
            }
        }

        /// <summary>
        /// Copies stored asset values into the model. MapToModel_Volatile runs after the plain
        /// fields, and custom properties are loaded last.
        /// </summary>
        protected virtual void MapToModel(AssetPropertyAdapter adapter, AssetsEditModel model)
        {
            // Anything short of ReadWrite access makes the model read-only, and UpdateCore refuses
            // to save such an asset.
            model.IsReadOnly = !(adapter.AccessAllowed == PropertyAdapterAccess.ReadWrite);
            model.AssetId = adapter.AssetID;
            model.AssetTypeId = adapter.AssetTypeID;
            model.Asset_tag = adapter.AssetTag;
            model.SerialNumber = adapter.SerialNumber;
            model.Manufacturer = adapter.Manufacturer;
            model.AssetModel = adapter.ModelNo;
            // A parent id of 0 means no parent and becomes null.
            model.MasterAssetId = adapter.ParentAssetID != 0 ? (int?)adapter.ParentAssetID : null;
            model.MasterAssetName = adapter.ParentAsset.ShortDescription;
            model.Name = adapter.ShortDescription;
            model.Retirement.WrittenOffValue.FromCurrencyValue(adapter.WrittenOffValue);
            // the linked inventory (computer) should not be linked when is Pending Deletion (4) or Deleted (6)
            if (adapter.ComputerProperties.ComplianceComputerStatusID != 4 &&
                adapter.ComputerProperties.ComplianceComputerStatusID != 6)
            {
                model.LinkedComputerId = adapter.ComplianceComputerID;
                model.LinkedComputer = adapter.ComputerName;
            }

            // Asset types 11, 12, 1 and 2 are the ones MapToAdapter marks as managed. For them, a
            // linked computer supplies the electronic inventory date and agent; without one, the
            // asset's own date and creation user are used, as for every other type.
            if (model.AssetTypeId == 11 || model.AssetTypeId == 12 || model.AssetTypeId == 1 || model.AssetTypeId == 2)
            {
                if (model.LinkedComputerId.HasValue)
                {
                    model.Electronic = adapter.ComputerProperties.InventoryDate;
                    if (model.Electronic != null)
                    {
                        model.Electronic_Created_By = adapter.ComputerProperties.InventoryAgent;
                    }
                }
                else
                {
                    //don't put the inventory date to asset modal if it's not a inventoried asset
                    //(the calculated fields used the inventory properties)
                    model.Electronic = adapter.InventoryDate;
                    if (model.Electronic.HasValue)
                    {
                        model.Electronic_Created_By = adapter.CreationUser;
                    }
                }
            }
            else
            {
                model.Electronic = adapter.InventoryDate;
                if (model.Electronic.HasValue)
                {
                    model.Electronic_Created_By = adapter.CreationUser;
                }
            }

            model.Physical = adapter.InventoryDateManual;
            model.Physical_Created_By = adapter.InventoryAgentManual;
            model.Installed = adapter.InstallationDate;
            model.Note = adapter.Comments;
            model.PartNumber = adapter.ManufacturerPartNo;

            model.OperatingSystem = adapter.OperatingSystem;
            model.ServicePack = adapter.ServicePack;
            model.Processors = adapter.NumberOfProcessors;
            model.Cores = adapter.NumberOfCores;
            model.Threads = adapter.NumberOfLogicalProcessors;
            model.Sockets = adapter.NumberOfSockets;
            model.ProcessorType = adapter.ProcessorType;
            model.ClockSpeed = adapter.MaxClockSpeed;

            // Stored sizes are in bytes; the model shows gigabytes.
            model.RAM = Conversion.BytesToGigabytes(adapter.TotalMemory);
            model.Disk = Conversion.BytesToGigabytes(adapter.TotalDiskSpace);

            model.HardDrives = adapter.NumberOfHardDrives;
            model.DisplayAdapters = adapter.NumberOfDisplayAdapters;
            model.NetworkCards = adapter.NumberOfNetworkCards;

            model.InventoryChassisType = adapter.ChassisType;

            // A positive computer id triggers an extra read of the computer row for chassis type,
            // partial processor count and computer type.
            if (adapter.ComplianceComputerID > 0)
            {
                var computer = DatabaseLayer.ComplianceComputer.GetByID(adapter.ComplianceComputerID);
                model.AssignedChassisType = computer.AssignedChassisTypeIDNullable;
                model.PartialNoOfProcessors = computer.PartialNumberOfProcessors;
                model.ComplianceComputerTypeID = computer.ComplianceComputerTypeID;
            }

            // Enterprise Grouping.
            model.CategoryGroupExID = adapter.Asset.CategoryID;
            // Uses the same preference for the localized path as the computer overload.
            model.CategoryPath = m_enterpriseGroupsService.GetGroupExPathI18N(adapter.Category.GroupID) ?? adapter.Category.Path;

            model.EnterpriseGroups.CorporateUnitGroupExID = adapter.Asset.BusinessUnitID;
            model.EnterpriseGroups.CorporateUnitPath = adapter.Department.Path;

            model.EnterpriseGroups.CostCenterGroupExID = adapter.Asset.CostCenterID;
            model.EnterpriseGroups.CostCenterPath = adapter.CostCenter.Path;

            model.EnterpriseGroups.LocationGroupExID = adapter.Asset.LocationID;
            model.EnterpriseGroups.LocationPath = adapter.Location.Path;

            model.EnterpriseGroups.Manager = adapter.AssignedUser.Manager;
            model.EnterpriseGroups.AssignedId = adapter.Asset.AssignToUserIDNullable;
            model.EnterpriseGroups.Assigned = adapter.AssignedUser.UserName;

            if (adapter.CalculatedUser != null)
            {
                model.Calculated = adapter.CalculatedUser.UserName;
            }

            if (adapter.LastLoggedOnUser != null)
            {
                model.LastLoggedOn = adapter.LastLoggedOnUser.UserName;
            }

            model.DeliveryDate = adapter.DeliveryDate;
            model.EndOfWarranty = adapter.WarrantyExpirationDate;
            model.Depreciation.CurrentValue.FromCurrencyValue(adapter.DepreciationCurrentValue);
            model.Depreciation.ResidualValue.FromCurrencyValue(adapter.DepreciationResidualValue);
            model.Depreciation.DepreciationMethod = adapter.Asset.DepreciationMethodIDNullable;
            model.Depreciation.PeriodYears = adapter.DepreciationPeriod;
            model.Depreciation.Rate = adapter.DepreciationRate;
            model.Amount.FromCurrencyValue(adapter.ChargeBackPrice);

            {
                model.LeaseInformation.StartDate = adapter.LeaseStartDate;
                model.LeaseInformation.EndDate = adapter.LeaseEndDate;
                model.LeaseInformation.LeaseAgreement = adapter.LeaseName;
                model.LeaseInformation.LeaseNumber = adapter.LeaseNo;
                model.LeaseInformation.LeasePrice.FromCurrencyValue(adapter.LeasePrice);
                model.LeaseInformation.BuyOut.FromCurrencyValue(adapter.LeaseBuyoutCost);
                model.LeaseInformation.Payment.FromCurrencyValue(adapter.LeasePeriodicPayment);
                model.LeaseInformation.Period.Key = adapter.LeasePeriodTypeID;
                model.LeaseInformation.TerminationDate = adapter.LeaseTerminationDate;
                model.LeaseInformation.LeaseTerminationReason.Key = adapter.LeaseEndReasonID;
            }

            model.Retirement.RetirementDate = adapter.RetirementDate;
            model.Retirement.DisposalDate = adapter.DisposalDate;
            model.Retirement.WrittenOffValue.FromCurrencyValue(adapter.WrittenOffValue);
            model.Retirement.ResalePrice.FromCurrencyValue(adapter.ResalePrice);
            model.Retirement.Recipient = adapter.EndOfLifeRecipient;

            model.CreatedBy = adapter.CreationUser;
            // Dates are converted to the operator's time zone only when present; a null date
            // leaves the model value unchanged.
            if (adapter.CreationDate != null) model.CreationDate = m_systemSettings.ConvertToOperatorTimeZoneFromLocal(adapter.CreationDate.Value);
            model.LastUpdatedBy = adapter.UpdatedUser;
            if (adapter.UpdatedDate != null) model.LastUpdatedDate = m_systemSettings.ConvertToOperatorTimeZoneFromLocal(adapter.UpdatedDate.Value);

            // Status and lookup fields are mapped by the same routine that RefreshModelCore uses.
            MapToModel_Volatile(adapter, model);

            ////get custom properties
            CustomPropertyHelper.LoadCustomPropertiesFromAdapter(model, adapter);
        }

        /// <summary>
        /// Writes model values onto the adapter before a save. Several lookup ids (acquisition
        /// mode, warranty, frequency, retirement reason, lease period and lease end reason) are
        /// written only when their key is nonzero, so a key of 0 leaves the stored value untouched.
        /// Currency values are written into the adapter's currency objects using the rate thunk
        /// fetched at the start.
        /// </summary>
        protected virtual void MapToAdapter(AssetsEditModel model, AssetPropertyAdapter adapter)
        {
            // Fetched once and reused for every currency value below.
            Func<int> defaultCurrencyRateThunk = m_systemSettings.GetDefaultCurrencyRateThunk();

            adapter.AssetID = model.AssetId;
            adapter.AssetTypeID = model.AssetTypeId;

            adapter.Asset.AssetTypeID = model.AssetTypeId;
            // Managed types get a fresh AssetType flagged as managed. Only the other types have
            // their electronic inventory date written back; for managed types, MapToModel reads
            // that date from the linked computer when one exists.
            if (model.AssetTypeId == 11 || model.AssetTypeId == 12 || model.AssetTypeId == 1 || model.AssetTypeId == 2)
            {
                adapter.AssetType = new AssetType(model.AssetTypeId);
                adapter.AssetType.ManagedType = true;
            }
            else
            {
                adapter.InventoryDate = model.Electronic;
            }

            // Only a new, different linked computer is written. It also replaces the model's name
            // with the computer name, which the ShortDescription assignment below then saves.
            if (model.LinkedComputerId != null && model.LinkedComputerId != adapter.ComplianceComputerID)
            {
                adapter.ComplianceComputerID = (int)model.LinkedComputerId;
                model.Name = model.LinkedComputer;
            }

            adapter.Asset.AssetTag = ProcessStringForMapping(model.IsMultiEdit, model.Asset_tag);
            adapter.AssetStatusID = model.Status;
            adapter.SerialNumber = ProcessStringForMapping(model.IsMultiEdit, model.SerialNumber);
            adapter.Asset.Manufacturer = ProcessStringForMapping(model.IsMultiEdit, model.Manufacturer);
            adapter.ModelNo = ProcessStringForMapping(model.IsMultiEdit, model.AssetModel);
            model.Retirement.WrittenOffValue.SetCurrencyValue(adapter.WrittenOffValue, defaultCurrencyRateThunk);

            // A missing or zero master asset replaces the parent with an empty AssetInfo, which
            // clears the link.
            if (model.MasterAssetId.GetValueOrDefault() != 0)
            {
                adapter.ParentAssetID = (int)model.MasterAssetId;
            }
            else
            {
                adapter.ParentAsset = new AssetInfo();
            }

            adapter.ParentAsset.ShortDescriptionNullable = model.MasterAssetName;
            adapter.ShortDescription = ProcessStringForMapping(model.IsMultiEdit, model.Name);
            adapter.InventoryAgent = model.Electronic_Created_By;
            adapter.InventoryDateManual = model.Physical;
            adapter.InventoryAgentManual = model.Physical_Created_By;
            adapter.InstallationDate = model.Installed;
            adapter.Comments = ProcessStringForMapping(model.IsMultiEdit, model.Note);
            adapter.ManufacturerPartNo = ProcessStringForMapping(model.IsMultiEdit, model.PartNumber);
            adapter.CreationUser = model.CreatedBy;

            // An empty group id maps to GroupEx(-1) on the adapter and to a null id on the
            // underlying asset row.
            adapter.Category = !string.IsNullOrEmpty(model.CategoryGroupExID) ? new GroupEx { GroupExID = model.CategoryGroupExID } : new GroupEx(-1);
            adapter.Department = !string.IsNullOrEmpty(model.EnterpriseGroups.CorporateUnitGroupExID) ? new GroupEx { GroupExID = model.EnterpriseGroups.CorporateUnitGroupExID } : new GroupEx(-1);
            adapter.CostCenter = !string.IsNullOrEmpty(model.EnterpriseGroups.CostCenterGroupExID) ? new GroupEx { GroupExID = model.EnterpriseGroups.CostCenterGroupExID } : new GroupEx(-1);
            adapter.Location = !string.IsNullOrEmpty(model.EnterpriseGroups.LocationGroupExID) ? new GroupEx { GroupExID = model.EnterpriseGroups.LocationGroupExID } : new GroupEx(-1);

            adapter.Asset.LocationID = string.IsNullOrEmpty(model.EnterpriseGroups.LocationGroupExID) ? null : model.EnterpriseGroups.LocationGroupExID;

            adapter.Asset.BusinessUnitID = string.IsNullOrEmpty(model.EnterpriseGroups.CorporateUnitGroupExID) ? null : model.EnterpriseGroups.CorporateUnitGroupExID;
            adapter.Asset.CostCenterID = string.IsNullOrEmpty(model.EnterpriseGroups.CostCenterGroupExID) ? null : model.EnterpriseGroups.CostCenterGroupExID;
            adapter.Asset.CategoryID = string.IsNullOrEmpty(model.CategoryGroupExID) ? null : model.CategoryGroupExID;

            adapter.AssignedUser.Manager = model.EnterpriseGroups.Manager;
            // The assigned user is rebuilt from the assigned id, or left empty when there is none,
            // and the user name is then set on the new object.
            adapter.AssignedUser = model.EnterpriseGroups.AssignedId != null ? new UserInfo((int)model.EnterpriseGroups.AssignedId) : new UserInfo();
            adapter.Asset.AssignToUserIDNullable = model.EnterpriseGroups.AssignedId;
            adapter.AssignedUser.UserName = model.EnterpriseGroups.Assigned;
            if (model.AcquisitionMode.Key != 0)
            {
                adapter.AcquisitionModeID = model.AcquisitionMode.Key;
            }

            adapter.DeliveryDate = model.DeliveryDate;

            // Lease fields are copied only when the adapter's acquisition mode id is 2. For any
            // other mode, all lease fields are reset, with period type and end reason set to 1.
            if (adapter.AcquisitionMode.ID == 2) // Leased
            {
                adapter.LeaseEndDate = model.LeaseInformation.EndDate;
                adapter.LeaseStartDate = model.LeaseInformation.StartDate;
                adapter.LeaseName = model.LeaseInformation.LeaseAgreement;
                adapter.LeaseNo = model.LeaseInformation.LeaseNumber;
                model.LeaseInformation.LeasePrice.SetCurrencyValue(adapter.LeasePrice, defaultCurrencyRateThunk);
                model.LeaseInformation.BuyOut.SetCurrencyValue(adapter.LeaseBuyoutCost, defaultCurrencyRateThunk);
                model.LeaseInformation.Payment.SetCurrencyValue(adapter.LeasePeriodicPayment, defaultCurrencyRateThunk);
                adapter.LeaseTerminationDate = model.LeaseInformation.TerminationDate;

                if (model.LeaseInformation.Period.Key != 0)
                {
                    adapter.LeasePeriodTypeID = model.LeaseInformation.Period.Key;
                }

                adapter.LeaseTerminationDate = model.LeaseInformation.TerminationDate;
                if (model.LeaseInformation.LeaseTerminationReason.Key != 0)
                {
                    adapter.LeaseEndReasonID = model.LeaseInformation.LeaseTerminationReason.Key;
                }
            }
            else
            {
                // Reset to undefined/ null
                adapter.LeaseEndDate = null;
                adapter.LeaseStartDate = null;
                adapter.LeaseName = String.Empty;
                adapter.LeaseNo = String.Empty;
                adapter.LeasePrice.SetValueFromDefaultCurrency(null);
                adapter.LeaseBuyoutCost.SetValueFromDefaultCurrency(null);
                adapter.LeasePeriodicPayment.SetValueFromDefaultCurrency(null);
                adapter.LeaseTerminationDate = null;
                adapter.LeasePeriodTypeID = 1;
                adapter.LeaseEndReasonID = 1;
            }

            if (model.Warranty.Key != 0)
            {
                adapter.AssetWarrantyTypeID = model.Warranty.Key;
            }

            adapter.WarrantyExpirationDate = model.EndOfWarranty;

            model.Depreciation.CurrentValue.SetCurrencyValue(adapter.DepreciationCurrentValue, defaultCurrencyRateThunk);
            model.Depreciation.ResidualValue.SetCurrencyValue(adapter.DepreciationResidualValue, defaultCurrencyRateThunk);
            adapter.Asset.DepreciationMethodIDNullable = model.Depreciation.DepreciationMethod;
            adapter.DepreciationPeriod = model.Depreciation.PeriodYears;
            adapter.DepreciationRate = model.Depreciation.Rate;

            model.Amount.SetCurrencyValue(adapter.ChargeBackPrice, defaultCurrencyRateThunk);

            if (model.Frequency.Key != 0)
            {
                adapter.ChargeBackPeriodID = model.Frequency.Key;
            }

            if (model.Retirement.Reason.Key != 0)
            {
                adapter.EndOfLifeReasonID = model.Retirement.Reason.Key;
            }

            adapter.RetirementDate = model.Retirement.RetirementDate;

            adapter.DisposalDate = model.Retirement.DisposalDate;
            model.Retirement.WrittenOffValue.SetCurrencyValue(adapter.WrittenOffValue, defaultCurrencyRateThunk);
            model.Retirement.ResalePrice.SetCurrencyValue(adapter.ResalePrice, defaultCurrencyRateThunk);
            // A null recipient leaves the stored recipient unchanged.
            if (model.Retirement.Recipient != null) adapter.EndOfLifeRecipient = model.Retirement.Recipient;

            ////add custom properties
            MapToAdapterCustomProperties(model, adapter);
        }

        /// <summary>
        /// When documents changed, loads the asset's related-document dataset, replaces its
        /// document list with the one built from the model's changes, and adds it to the adapter's
        /// modified children so it is saved along with the asset.
        /// </summary>
        private void FillAssetDocuments(AssetPropertyAdapter adapter, AssetsEditModel model)
        {
            if (model.DocumentChanges.HasChanges())
            {
                var docHelper = new DocumentCommonHelper(DatabaseLayer);
                var assetDocumentService = new AssetRelatedDocumentsPersistence(DatabaseLayer);
                var documentDataset = assetDocumentService.GetRelatedDocuments(new[] { adapter.AssetID });
                documentDataset.RelatedDocuments = docHelper.RelatedDocuments(model.DocumentChanges, DocumentOwnerObjectType.Asset, adapter.AssetID);
                adapter.ModifiedChildPropertyAdapters.Add(documentDataset);
            }
        }

        /// <summary>
        /// Refreshes only the volatile status and lookup fields. An asset id of 0 means a new
        /// asset, so an empty adapter supplies the defaults and option lists.
        /// </summary>
        protected override void RefreshModelCore(AssetsEditModel model)
        {
            var assetService = new AssetPersistence(DatabaseLayer);
            AssetPropertyAdapter adapter;

            if (model.AssetId == 0)
            {
                adapter = assetService.GetPropertyAdapter(new int[0]);
            }
            else
            {
                adapter = assetService.GetPropertyAdapter(new[] { model.AssetId });
            }

            MapToModel_Volatile(adapter, model);
        }

        private void MapToAdapterCustomProperties(AssetsEditModel model, AssetPropertyAdapter adapter)
        {
            /////can't accept null changed properties because the save operation iterates through it
            adapter.AssetPropertyValueCollection = new AssetPropertyValueCollection();

            // The model's custom properties are read as a dictionary from property name to value.
            IDictionary<string, object> customPropertyValues = ((dynamic)model.GetCustomProperties());

            // getting asset type properties
            var listPropertyInfo = base.Session.GetObjectsByField<AssetTypeProperty>("AssetTypeID", model.AssetTypeId);

            AssetPropertyValue newPropertyValue;
            foreach (var propertyInfo in listPropertyInfo)
            {
                // A property is written only if the model has a value for it and that value
                // changed, so unchanged ones are not sent. Values are stored as strings, with null
                // becoming the empty string, and are marked Modified.
                if (customPropertyValues.ContainsKey(propertyInfo.PropertyName) && model.HasPropertyChanged(propertyInfo.PropertyName))
                {
                    newPropertyValue = new AssetPropertyValue();
                    newPropertyValue.AssetTypePropertyID = propertyInfo.AssetTypePropertyID;
                    newPropertyValue.PropertyValue = Conversion.ConvertTo<string>(model.GetPropertyValue(propertyInfo.PropertyName)) ?? string.Empty;
                    newPropertyValue.ModifyState = DatabaseObject.ModifyStates.Modified;
                    adapter.AssetPropertyValueCollection.Add(newPropertyValue);
                }
            }
        }

        private void MapToModel_Volatile(AssetPropertyAdapter adapter, AssetsEditModel model)
        {
            model.Status = adapter.AssetStatusID;
            // Each lookup keeps the model's current selection when one exists but always takes the
            // adapter's option list; see UpdateProperty.
            model.AcquisitionMode = this.UpdateProperty(adapter.AcquisitionModeID, adapter.AcquisitionModeList, model.AcquisitionMode);
            model.Warranty = this.UpdateProperty(adapter.AssetWarrantyTypeID, adapter.AssetWarrantyTypeList, model.Warranty);
            model.Frequency = this.UpdateProperty(adapter.ChargeBackPeriodID, adapter.ChargeBackPeriodList, model.Frequency);
            model.Retirement.Reason = this.UpdateProperty(adapter.EndOfLifeReasonID, adapter.EndOfLifeReasonList, model.Retirement.Reason);

            model.LeaseInformation.Period = this.UpdateProperty(adapter.LeasePeriodTypeID, adapter.LeasePeriodTypeList, model.LeaseInformation.Period);
            model.LeaseInformation.LeaseTerminationReason = this.UpdateProperty(adapter.LeaseEndReasonID, adapter.LeaseEndReasonList, model.LeaseInformation.LeaseTerminationReason);
        }

        /// <summary>
        /// Builds a key-with-options value from the adapter's list. An existing old value keeps its
        /// key; otherwise the adapter's key is used. Example: old key 3 and adapter key 5 give key
        /// 3 with the fresh list, while no old value gives key 5.
        /// </summary>
        private StringWithKey<T> UpdateProperty<T>(T key, NameIDInfoI18NCollection items, StringWithKey<T> oldValue = null)
        {
            return new StringWithKey<T>(oldValue != null ? oldValue.Key : key, items);
        }
        #endregion
        #endregion
    }
}
