/*
 * Loads assets into property adapters for editing, then writes the edited adapters back as create
 * or update, and deletes assets along with their dependent rows. It also links computers to assets
 * as their inventory and unlinks them. Every read, save and delete goes through one XPO session
 * taken from the database layer, and the history writer uses that same session. Loading copies the
 * stored asset, so edits touch only the copy. Save then compares the copy with the stored row by
 * reflection, writes back only the changed columns, and records one history entry for each changed
 * column, or a single "Created" entry for a new asset.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalveTix.Compliance.Database.API;
using GalveTix.Compliance.Logic.Core.API;
using GalveTix.Database.API;
using GalveTix.Database.Xpo;
using Welrotec.Web.Data.ViewModels;

namespace GalveTix.Compliance.Logic.Core.Impl
{
    /// <summary>
    /// Loads, saves and deletes assets with their custom property values and documents, links them to the computers
    /// that are their inventory, and records their history.
    /// </summary>
    public class AssetPersistence
    {
        /// <summary>
        /// These names are left out of the reflection compare and copy in Columns. The four audit
        /// fields are instead set explicitly in Save and copied separately in Copy, and AssetID is
        /// set by Copy's initializer.
        /// </summary>
        private static readonly string[] s_Ignored = { "AssetID", "IsParentAssetIDNull", "CreationUser", "CreationDate", "UpdatedUser", "UpdatedDate" };

        private readonly IComplianceDatabaseLayer m_DatabaseLayer;
        /// <summary>
        /// This one session is shared by all reads, saves and deletes and by m_History, so history
        /// rows go through the same session as the changes they describe.
        /// </summary>
        private readonly XpoSession m_Session;
        private readonly ComplianceHistoryWriter m_History;

        public AssetPersistence(IComplianceDatabaseLayer databaseLayer)
        {
            m_DatabaseLayer = databaseLayer;
            m_Session = databaseLayer.GetXpoSession();
            m_History = new ComplianceHistoryWriter(m_Session, "Asset");
        }

        /// <summary>
        /// The properties of the first of the assets, or those of a new asset where none is given.
        /// </summary>
        public AssetPropertyAdapter GetPropertyAdapter(int[] assetIDs)
        {
            // An empty array yields a new asset with every lookup ID set to 1. Otherwise only the
            // first ID is used, and GetAsset throws ArgumentException if no asset has that ID. The
            // copy keeps the stored object untouched until Save compares against it.
            Asset asset = assetIDs.Length == 0
                ? new Asset { AssetTypeID = 1, AssetStatusID = 1, AcquisitionModeID = 1, AssetWarrantyTypeID = 1, ChargeBackPeriodID = 1, EndOfLifeReasonID = 1, LeasePeriodTypeID = 1, LeaseEndReasonID = 1 }
                : Copy(GetAsset(assetIDs[0]));
            return Adapter(asset);
        }

        /// <summary>
        /// The properties of each of the assets, handed one by one to the action; answers the adapter of the first.
        /// </summary>
        public AssetPropertyAdapter GetPropertyAdapter(Action<AssetPropertyAdapter> each, int[] assetIDs)
        {
            // Each ID is loaded on its own through a one-element array. An empty array never calls
            // the action and returns null.
            AssetPropertyAdapter first = null;
            foreach (int id in assetIDs)
            {
                AssetPropertyAdapter adapter = GetPropertyAdapter(new[] { id });
                each(adapter);
                first = first ?? adapter;
            }
            return first;
        }

        /// <summary>
        /// Creates the asset where the adapter's ID is 0, else updates it with its custom property values and documents.
        /// </summary>
        /// <returns>The asset's ID.</returns>
        public int Save(ref AssetPropertyAdapter adapter, int[] assetIDs)
        {
            // An adapter whose AssetID is 0 means a new asset; any other ID must exist, or
            // GetAsset throws.
            bool isNew = adapter.AssetID == 0;
            Asset stored = isNew ? new Asset() : GetAsset(adapter.AssetID);
            Asset asset = adapter.Asset;

            // The eight money values and their currency rates live in wrappers on the adapter, so
            // they are copied onto the asset before the compare loop, which reads them from the
            // asset. Without this step, money edits would not be detected or saved.
            asset.WrittenOffValue = adapter.WrittenOffValue.Value;
            asset.WrittenOffValueCurrencyRateID = adapter.WrittenOffValue.CurrencyRateID;
            asset.DepreciationCurrentValue = adapter.DepreciationCurrentValue.Value;
            asset.DepreciationCurrentValueCurrencyRateID = adapter.DepreciationCurrentValue.CurrencyRateID;
            asset.DepreciationResidualValue = adapter.DepreciationResidualValue.Value;
            asset.DepreciationResidualValueCurrencyRateID = adapter.DepreciationResidualValue.CurrencyRateID;
            asset.ChargeBackPrice = adapter.ChargeBackPrice.Value;
            asset.ChargeBackPriceCurrencyRateID = adapter.ChargeBackPrice.CurrencyRateID;
            asset.LeasePrice = adapter.LeasePrice.Value;
            asset.LeasePriceCurrencyRateID = adapter.LeasePrice.CurrencyRateID;
            asset.LeaseBuyoutCost = adapter.LeaseBuyoutCost.Value;
            asset.LeaseBuyoutCostCurrencyRateID = adapter.LeaseBuyoutCost.CurrencyRateID;
            asset.LeasePeriodicPayment = adapter.LeasePeriodicPayment.Value;
            asset.LeasePeriodicPaymentCurrencyRateID = adapter.LeasePeriodicPayment.CurrencyRateID;
            asset.ResalePrice = adapter.ResalePrice.Value;
            asset.ResalePriceCurrencyRateID = adapter.ResalePrice.CurrencyRateID;

            // Each entry maps a column name to its old and new value. For example, a
            // ShortDescription change from "A" to "B" gives ("ShortDescription", ["A", "B"]).
            var changes = new List<KeyValuePair<string, object[]>>();
            foreach (var property in Columns())
            {
                object oldValue = property.GetValue(stored);
                object newValue = property.GetValue(asset);
                // object.Equals compares boxed values by value, and two nulls count as equal, so
                // an unchanged nullable column is neither written nor recorded.
                if (!Equals(oldValue, newValue))
                {
                    changes.Add(new KeyValuePair<string, object[]>(property.Name, new[] { oldValue, newValue }));
                    property.SetValue(stored, newValue);
                }
            }
            if (isNew)
            {
                // When the adapter carries no creation user, the signed-in operator's login is
                // used instead.
                stored.CreationUser = adapter.CreationUser ?? ComplianceHistoryWriter.OperatorLogin;
                stored.CreationDate = DateTime.Now;
            }
            stored.UpdatedUser = ComplianceHistoryWriter.OperatorLogin;
            stored.UpdatedDate = DateTime.Now;
            // The custom values, documents and history rows below are keyed by stored.AssetID,
            // which is read only after this save.
            m_Session.Save(stored);

            SaveCustomPropertyValues(stored.AssetID, adapter.AssetPropertyValueCollection);
            // Only document adapters among the modified children are saved, each through a fresh
            // document persistence.
            foreach (AssetRelatedDocumentsPropertyAdapter documents in adapter.ModifiedChildPropertyAdapters.OfType<AssetRelatedDocumentsPropertyAdapter>())
            {
                new AssetRelatedDocumentsPersistence(m_DatabaseLayer).SaveRelatedDocuments(documents, stored.AssetID);
            }

            if (isNew)
            {
                m_History.Write(stored.AssetID, "Created");
            }
            // For a new asset this filter empties the list, so only "Created" is recorded. An
            // update with no changed columns still saves the new update stamp but writes no
            // history.
            foreach (var change in changes.Where(c => !isNew))
            {
                m_History.Write(stored.AssetID, "Updated", change.Key, change.Value[0], change.Value[1]);
            }
            // The caller's adapter is replaced with one rebuilt from a copy of the stored asset,
            // so it carries the assigned ID and the values as saved.
            adapter = Adapter(Copy(stored));
            return stored.AssetID;
        }

        /// <summary>
        /// Updates each of the assets: the action takes the changes of the edit into each one's adapter before it is saved.
        /// </summary>
        /// <returns>The ID of the first asset.</returns>
        public int Save(Action<AssetPropertyAdapter> each, ref AssetPropertyAdapter adapter, int[] assetIDs)
        {
            // Each asset is loaded separately, edited by the action and saved. A missing ID makes
            // GetAsset throw after the earlier IDs have already gone through Save. An empty array
            // returns 0.
            int first = 0;
            foreach (int id in assetIDs)
            {
                AssetPropertyAdapter single = GetPropertyAdapter(new[] { id });
                each(single);
                int saved = Save(ref single, new[] { id });
                first = first == 0 ? saved : first;
            }
            return first;
        }

        /// <summary>
        /// Deletes the assets with their custom property values and documents; their sub-assets lose their parent and
        /// the computers that were their inventory are unlinked.
        /// </summary>
        public void DeleteByAssetIDs(int[] assetIDs)
        {
            // IDs with no asset are skipped. Dependents are handled first: property values and
            // documents are deleted, sub-assets are detached and linked computers unlinked. Only
            // then are the asset and its "Deleted" history written.
            foreach (int id in assetIDs)
            {
                Asset asset = m_Session.GetObjectByKey<Asset>(id);
                if (asset == null)
                {
                    continue;
                }
                // The two queries are cast to object and concatenated so one loop deletes both
                // kinds of row. ToList fixes the result set before any row is deleted.
                foreach (object row in m_Session.Query<AssetPropertyValue>().Where(v => v.AssetID == id).Cast<object>()
                    .Concat(m_Session.Query<Document>().Where(d => d.AssetID == id)).ToList())
                {
                    m_Session.Delete(row);
                }
                foreach (Asset subAsset in m_Session.Query<Asset>().Where(a => a.ParentAssetID == id).ToList())
                {
                    subAsset.IsParentAssetIDNull = true;
                    m_Session.Save(subAsset);
                }
                foreach (ComplianceComputer computer in m_Session.Query<ComplianceComputer>().Where(c => c.AssetID == id).ToList())
                {
                    // An AssetID of 0 means "no asset"; UnlinkComputer and Adapter test for it the
                    // same way.
                    computer.AssetID = 0;
                    m_Session.Save(computer);
                }
                m_Session.Delete(asset);
                m_History.Write(id, "Deleted");
            }
        }

        /// <summary>
        /// Makes each match's new computer the inventory of its asset; the computers that were the asset's inventory
        /// before are merged into it: they are unlinked and their history goes to the new computer.
        /// </summary>
        public void MergeComplianceComputers(ComputerAssetMatchCollection matches)
        {
            // A match is skipped when its new computer or its asset does not exist. For example,
            // if asset 7 is linked to computers 3 and 4 and the match names computer 5, then 3 and
            // 4 get AssetID 0, their history rows are moved to 5, and 5 is linked to 7 and marked
            // active.
            foreach (ComputerAssetMatch match in matches)
            {
                ComplianceComputer computer = m_Session.GetObjectByKey<ComplianceComputer>(match.NewComputerID);
                if (computer == null || m_Session.GetObjectByKey<Asset>(match.AssetID) == null)
                {
                    continue;
                }
                // The new computer is excluded here, so if it was already linked to the asset, its
                // own history stays in place.
                foreach (ComplianceComputer old in m_Session.Query<ComplianceComputer>().Where(c => c.AssetID == match.AssetID && c.ComplianceComputerID != match.NewComputerID).ToList())
                {
                    old.AssetID = 0;
                    m_Session.Save(old);
                    foreach (ComplianceHistory history in m_Session.Query<ComplianceHistory>().Where(h => h.ComplianceComputerID == old.ComplianceComputerID).ToList())
                    {
                        history.ComplianceComputerID = computer.ComplianceComputerID;
                        m_Session.Save(history);
                    }
                }
                computer.AssetID = match.AssetID;
                computer.ComplianceComputerStatusID = (int)ComplianceComputerStatus.Active;
                m_Session.Save(computer);
                m_History.Write(match.AssetID, "Updated", "Inventory", null, computer.ComputerName);
            }
        }

        /// <summary>
        /// Unlinks the computer from the asset whose inventory it is.
        /// </summary>
        public void UnlinkComputer(int computerID)
        {
            UnlinkComputer(new[] { computerID });
        }

        /// <summary>
        /// Unlinks the computers from the assets whose inventory they are.
        /// </summary>
        public void UnlinkComputer(int[] computerIDs)
        {
            // Computers that are missing or already unlinked are skipped, so no history is written
            // for them. The asset ID is read before it is cleared because the history entry
            // belongs to the asset.
            foreach (int id in computerIDs)
            {
                ComplianceComputer computer = m_Session.GetObjectByKey<ComplianceComputer>(id);
                if (computer == null || computer.AssetID == 0)
                {
                    continue;
                }
                int assetID = computer.AssetID;
                computer.AssetID = 0;
                m_Session.Save(computer);
                m_History.Write(assetID, "Updated", "Inventory", computer.ComputerName, null);
            }
        }

        /// <summary>
        /// Selects the readable and writable properties declared on Asset itself, not inherited
        /// ones, minus s_Ignored. This one set drives both the change compare in Save and the copy
        /// in Copy.
        /// </summary>
        private static IEnumerable<System.Reflection.PropertyInfo> Columns()
        {
            return typeof(Asset).GetProperties().Where(p => p.CanRead && p.CanWrite && p.DeclaringType == typeof(Asset) && !s_Ignored.Contains(p.Name));
        }

        private Asset GetAsset(int assetID)
        {
            Asset asset = m_Session.GetObjectByKey<Asset>(assetID);
            if (asset == null)
            {
                throw new ArgumentException("There is no asset with ID " + assetID + ".", "assetID");
            }
            return asset;
        }

        /// <summary>
        /// A working copy of the stored asset, which the edit changes before a save takes it.
        /// </summary>
        private static Asset Copy(Asset asset)
        {
            // Copies AssetID, all columns and the four audit fields, so Save sees no difference
            // for anything the edit did not touch.
            var copy = new Asset { AssetID = asset.AssetID };
            foreach (var property in Columns().Concat(typeof(Asset).GetProperties().Where(p => p.Name == "CreationUser" || p.Name == "CreationDate" || p.Name == "UpdatedUser" || p.Name == "UpdatedDate")))
            {
                property.SetValue(copy, property.GetValue(asset));
            }
            return copy;
        }

        /// <summary>
        /// For an unsaved asset (ID 0) there is no linked computer and the computer part is a new
        /// computer's adapter. The id != 0 test also returns no custom values. All asset type
        /// properties are loaded whatever the asset's type.
        /// </summary>
        private AssetPropertyAdapter Adapter(Asset asset)
        {
            int id = asset.AssetID;
            // If several computers name this asset, only the first the query returns becomes the
            // adapter's computer.
            ComplianceComputer computer = id == 0 ? null : m_Session.Query<ComplianceComputer>().FirstOrDefault(c => c.AssetID == id);
            var computerProperties = new ComputerPersistence(m_DatabaseLayer).GetPropertyAdapter(computer == null ? 0 : computer.ComplianceComputerID);
            var adapter = new AssetPropertyAdapter(
                asset,
                computerProperties,
                m_Session.Query<AssetTypeProperty>().ToList(),
                m_Session.Query<AssetPropertyValue>().Where(v => id != 0 && v.AssetID == id).ToList());
            adapter.ComplianceComputerID = computer == null ? 0 : computer.ComplianceComputerID;
            // An unknown asset type still yields an AssetType carrying that ID, and a parent ID of
            // 0 or an unknown parent gives a null description.
            adapter.AssetType = m_Session.GetObjectByKey<AssetType>(asset.AssetTypeID) ?? new AssetType(asset.AssetTypeID);
            Asset parent = asset.ParentAssetID == 0 ? null : m_Session.GetObjectByKey<Asset>(asset.ParentAssetID);
            adapter.ParentAsset = new AssetInfo { AssetID = asset.ParentAssetID, ShortDescriptionNullable = parent == null ? null : parent.ShortDescription };
            adapter.Location = Group(asset.LocationID);
            adapter.Department = Group(asset.BusinessUnitID);
            adapter.CostCenter = Group(asset.CostCenterID);
            adapter.Category = Group(asset.CategoryID);
            adapter.AssignedUser = User(asset.AssignToUserIDNullable);
            adapter.AcquisitionModeList = new NameIDInfoI18NCollection(m_Session.Query<AcquisitionMode>());
            adapter.AssetWarrantyTypeList = new NameIDInfoI18NCollection(m_Session.Query<AssetWarrantyType>());
            adapter.ChargeBackPeriodList = new NameIDInfoI18NCollection(m_Session.Query<ChargeBackPeriod>());
            adapter.EndOfLifeReasonList = new NameIDInfoI18NCollection(m_Session.Query<EndOfLifeReason>());
            adapter.LeasePeriodTypeList = new NameIDInfoI18NCollection(m_Session.Query<LeasePeriodType>());
            adapter.LeaseEndReasonList = new NameIDInfoI18NCollection(m_Session.Query<LeaseEndReason>());
            return adapter;
        }

        private GroupEx Group(string groupExID)
        {
            // An empty or null ID, or one the group lookup does not find, gives GroupEx(0), so the
            // adapter's group fields are never null.
            return (String.IsNullOrEmpty(groupExID) ? null : m_DatabaseLayer.GroupEx.GetByID(groupExID)) ?? new GroupEx(0);
        }

        private UserInfo User(int? userID)
        {
            // No ID gives an empty UserInfo. An unknown ID keeps the ID but leaves the name and
            // domain null.
            if (!userID.HasValue)
            {
                return new UserInfo();
            }
            ComplianceUser user = m_Session.GetObjectByKey<ComplianceUser>(userID.Value);
            return new UserInfo(userID.Value) { UserName = user == null ? null : user.UserName, Domain = user == null ? null : user.Domain };
        }

        private void SaveCustomPropertyValues(int assetID, IEnumerable<AssetPropertyValue> values)
        {
            // Only values whose ModifyState is not Unchanged are written. Each one updates the
            // existing row for this asset and type property, or creates that row if there is none.
            foreach (AssetPropertyValue value in values.Where(v => v.ModifyState != DatabaseObject.ModifyStates.Unchanged))
            {
                AssetPropertyValue stored = m_Session.Query<AssetPropertyValue>()
                    .FirstOrDefault(v => v.AssetID == assetID && v.AssetTypePropertyID == value.AssetTypePropertyID);
                stored = stored ?? new AssetPropertyValue { AssetID = assetID, AssetTypePropertyID = value.AssetTypePropertyID };
                stored.PropertyValue = value.PropertyValue;
                m_Session.Save(stored);
            }
        }
    }
}
