/*
 * Maps vendor edit models to and from a VendorPropertyAdapter obtained from VendorPersistence, and
 * saves the vendor with its linked assets, purchases and contracts. Loading fills the model's
 * detail fields, history fields and custom properties from the adapter. Saving maps the model back
 * onto an adapter, saves it, and then runs one stored procedure for each linked collection that
 * has added or removed IDs. Create, update and multi-delete each run in a session transaction and
 * commit explicitly. Update first merges against a freshly loaded copy and refuses to save on any
 * conflict.
 */
using GalveTix.Compliance.Logic.Core.API;
using System;
using System.Collections.Generic;
using Welrotec.Web.Core.Models;
using Welrotec.Web.Core.Persistence;
using Welrotec.Web.Data.ViewModels;
using Welrotec.Web.Logic.Services.SystemSettings;
using GalveTix.Compliance.Database.API;
using GalveTix.Compliance.Logic.Core.Impl;
using DevExpress.Xpo;
using GalveTix.Database.API;
using System.Linq;
using Welrotec.Web.Core;
using System.Linq.Expressions;
using Welrotec.Common.Logging;

namespace Welrotec.Web.Logic.Persistence
{
    public class VendorPersistenceStrategy : PersistenceStrategyBase<VendorEditModel>
    {
        private ISystemSettingsService m_systemSettings;

        /// <summary>
        /// A null systemSettings fails in Ensure.ArgumentNotNull. The settings are used only to
        /// convert history dates into the operator's time zone.
        /// </summary>
        public VendorPersistenceStrategy(IComplianceDatabaseLayer databaseLayer, ISystemSettingsService systemSettings) :base(databaseLayer, new MergeConcurrencyStrategy<VendorEditModel>())
        {
            Ensure.ArgumentNotNull("system settings", systemSettings);

            m_systemSettings = systemSettings;
        }

        protected override VendorEditModel LoadEmptyCore(int? type = null)
        {
            // ID 0 requests the adapter for a vendor that does not exist yet, so the empty model
            // starts from that adapter's values and custom properties. The type argument is
            // ignored.
            var persistence = new VendorPersistence(DatabaseLayer);

            var adapter = persistence.GetPropertyAdapter(0);
            var model = new VendorEditModel();
            MapToModel(adapter, model);
            return model;
        }

        protected override VendorEditModel LoadCore(int key)
        {
            var persistence = new VendorPersistence(DatabaseLayer);
            var adapter = persistence.GetPropertyAdapter(key);

            var model = new VendorEditModel();
            MapToModel(adapter, model);
            return model;
        }

        protected override void CreateCore(VendorEditModel model)
        {
            using (var tran = Session.DoTransaction())
            {
                var persistence = new VendorPersistence(DatabaseLayer);
                var adapter = persistence.GetPropertyAdapter(0);
                MapToAdapter(model, adapter);                

                // The ID returned by Save is stored on the model before SaveRelatedObjects,
                // because each link procedure receives model.VendorId.
                model.VendorId = persistence.Save(ref adapter, false);
                SaveRelatedObjects(model);                

                Session.ExplicitCommitTransaction();
            }
        }

        protected override void UpdateCore(int key, VendorEditModel model)
        {
            using (var tran = Session.DoTransaction())
            {
                var persistence = new VendorPersistence(DatabaseLayer);
                // The stored vendor is read into a separate model for comparison. The same adapter
                // is then overwritten with the merged model and saved under key.
                var adapter = persistence.GetPropertyAdapter(key);
                var original = new VendorEditModel();
                MapToModel(adapter, original);

                List<ConcurrencyConflict> conflicts;
                // A reported conflict throws, so neither the save nor the commit happens.
                if (Concurrency.TryMerge(model, model, original, out conflicts))
                {
                    MapToAdapter(model, adapter);
                    
                    persistence.Save(ref adapter, false, key);
                    SaveRelatedObjects(model);

                    Session.ExplicitCommitTransaction();
                }
                else
                {
                    throw new NotSupportedException("Handling of concurrency conflicts is not supported.");
                }
            }
        }

        public void DeleteMany(int[] keys)
        {
            // All keys are deleted inside one transaction with a single commit at the end.
            using (var tran = Session.DoTransaction())
            {
                var persistence = new VendorPersistence(DatabaseLayer);
                persistence.Delete(keys);

                Session.ExplicitCommitTransaction();
            }
        }

        protected override void DeleteCore(int key)
        {
            // Unlike DeleteMany, this runs without opening a session transaction.
            var persistence = new VendorPersistence(DatabaseLayer);
            persistence.Delete(key);
        }

        /// <summary>
        /// Fills the detail fields first, then the history fields, then the custom properties.
        /// Subclasses can override it.
        /// </summary>
        protected virtual void MapToModel(VendorPropertyAdapter adapter, VendorEditModel model)
        {
            MapToModelDetails(adapter, model);
            MapToModelHistoryPeroperties(adapter, model);

            CustomPropertyHelper.LoadCustomPropertiesFromAdapter(model, adapter);
        }

        private void MapToModelDetails(VendorPropertyAdapter adapter, VendorEditModel model)
        {
            model.VendorId = adapter.VendorID;
            model.Name = adapter.VendorName;
            model.PhoneNumber = adapter.BusinessPhoneNumber;
            model.Fax = adapter.FaxPhoneNumber;
            model.Email = adapter.Email;
            model.Web = adapter.Website;
            model.StreetAddress = adapter.AddressStreet;
            model.City = adapter.AddressCity;
            model.State = adapter.AddressState;
            model.Country = adapter.AddressCountry;
            model.PostalCode = adapter.AddressZIP;
        }

        private void MapToModelHistoryPeroperties(VendorPropertyAdapter adapter, VendorEditModel model)
        {
            model.CreatedBy = adapter.CreationUser;
            // Null dates leave the model's current value in place. A non-null date is converted
            // from local time to the operator's time zone.
            if (adapter.CreationDate != null) model.CreationDate = m_systemSettings.ConvertToOperatorTimeZoneFromLocal(adapter.CreationDate.Value);
            model.LastUpdatedBy = adapter.UpdatedUser;
            if (adapter.UpdatedDate != null) model.LastUpdatedDate = m_systemSettings.ConvertToOperatorTimeZoneFromLocal(adapter.UpdatedDate.Value);
        }

        /// <summary>
        /// Copies the detail fields back onto the adapter. Creation and update history fields are
        /// not written. The custom property values are then rebuilt from the model's changed
        /// properties.
        /// </summary>
        protected virtual void MapToAdapter(VendorEditModel model, VendorPropertyAdapter adapter)
        {
            adapter.VendorID = model.VendorId;
            adapter.VendorName = model.Name;
            adapter.BusinessPhoneNumber = model.PhoneNumber;
            adapter.FaxPhoneNumber = model.Fax;
            adapter.Email = model.Email;
            adapter.Website = model.Web;
            adapter.AddressStreet = model.StreetAddress;
            adapter.AddressCity = model.City;
            adapter.AddressState = model.State;
            adapter.AddressCountry = model.Country;
            adapter.AddressZIP = model.PostalCode;

            MapToAdapterCustomProperties(model, adapter);
        }

        /// <summary>
        /// Runs the three link updates in order, and each one does nothing when its collection is
        /// unchanged.
        /// </summary>
        private void SaveRelatedObjects(VendorEditModel model)
        {
            SaveVendorAssets(model);
            SaveVendorPurchases(model);
            SaveVendorContract(model);
        }

        private void SaveVendorAssets(VendorEditModel model)
        {
            if (model.VendorAssets.HasChanges())
            {
                var added = model.VendorAssets.Added.ToArray();
                var removed = model.VendorAssets.Removed.ToArray();

                // The procedure is skipped when both lists are empty, even if HasChanges reported
                // something. Otherwise it receives the vendor ID and both ID lists formatted by
                // MultiEditHelper.FormatListOfIDs.
                if (added.Length > 0 || removed.Length > 0)
                {
                    Session.ExecuteProcedure(
                    "UpdateVendorRelatedAssets",
                    model.VendorId,
                    MultiEditHelper.FormatListOfIDs(added),
                    MultiEditHelper.FormatListOfIDs(removed));
                }

            }
        }
        /// <summary>
        /// Follows the same steps as SaveVendorAssets for the vendor's purchases.
        /// </summary>
        private void SaveVendorPurchases(VendorEditModel model)
        {
            if (model.VendorPurchases.HasChanges())
            {
                var added = model.VendorPurchases.Added.ToArray();
                var removed = model.VendorPurchases.Removed.ToArray();

                if (added.Length > 0 || removed.Length > 0)
                {
                    Session.ExecuteProcedure(
                    "UpdateVendorRelatedPurchases",
                    model.VendorId,
                    MultiEditHelper.FormatListOfIDs(added),
                    MultiEditHelper.FormatListOfIDs(removed));
                }

            }
        }

        /// <summary>
        /// Follows the same steps as SaveVendorAssets for the vendor's contracts.
        /// </summary>
        private void SaveVendorContract(VendorEditModel model)
        {
            if (model.VendorContracts.HasChanges())
            {
                var added = model.VendorContracts.Added.ToArray();
                var removed = model.VendorContracts.Removed.ToArray();

                if (added.Length > 0 || removed.Length > 0)
                {
                    Session.ExecuteProcedure(
                    "UpdateVendorRelatedContract",
                    model.VendorId,
                    MultiEditHelper.FormatListOfIDs(added),
                    MultiEditHelper.FormatListOfIDs(removed));
                }

            }
        }

        private void MapToAdapterCustomProperties(VendorEditModel model, VendorPropertyAdapter adapter)
        {
            // The collection is replaced rather than appended to, so only the values built below
            // are sent with the adapter.
            adapter.VendorPropertyValueCollection = new VendorPropertyValueCollection();
            IDictionary<string, object> objSource = model.GetCustomProperties();
            var vendorProperties = Session.GetAllObjects<VendorProperty>();
            foreach (var property in vendorProperties)
            {
                // A property is written only when the model both holds it and reports it as
                // changed, so unchanged custom values are left out.
                if (objSource.ContainsKey(property.PropertyName) && model.HasPropertyChanged(property.PropertyName))
                {
                    VendorPropertyValue newPropertyValue = new VendorPropertyValue();
                    newPropertyValue.VendorPropertyID = property.VendorPropertyID;
                    // A null value is stored as an empty string, and every written value is marked
                    // Updated, including values for a new vendor.
                    newPropertyValue.PropertyValue = model.GetPropertyValue(property.PropertyName).ConvertTo<string>() ?? string.Empty;
                    newPropertyValue.ModifyState = DatabaseObject.ModifyStates.Updated;
                    adapter.VendorPropertyValueCollection.Add(newPropertyValue);
                }
            }
        }
    }
}
