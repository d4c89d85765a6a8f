/*
 * Maps a license edit model onto a LicensePropertyAdapter before saving, loads the license's alert
 * notifications, and reads, adds, changes and deletes the license keys of one license. It also
 * holds helpers that build StringWithKey values from static lookups or database objects, query the
 * single product edit model through a table function fed a changes table, fill unset use-rights
 * fields with default keys, and build a SaaS manager link for the license. Most work goes through
 * Session queries or DatabaseLayer repositories. Deleting a key must clear the allocation
 * references to it before the key row is removed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welrotec.Web.Core;
using Welrotec.Web.Core.Configuration;
using Welrotec.Web.Core.Models;
using Welrotec.Web.Core.Persistence;
using Welrotec.Web.Data.ViewModels;
using GalveTix.Compliance.Database.API;
using GalveTix.Compliance.Logic.Core.API;
using GalveTix.Compliance.Logic.Core.Impl;
using GalveTix.Database;
using GalveTix.Database.API;
using Newtonsoft.Json;
using Welrotec.Web.Logic.Properties;
using Welrotec.Broker.Connections;
using System.Text.RegularExpressions;

namespace Welrotec.Web.Logic.Persistence
{
    /// <summary>
    /// This strategy handles persistence logic between the LicenseEditModel instance and
    /// database objects.
    /// </summary>
    public partial class LicenseEditPersistenceStrategy : DynamicPersistenceStrategy<LicenseEditModel>
    {
        /// <summary>
        /// Maps the enterprise consumption values of the model into the adapter.
        /// </summary>
        /// <param name="model">The model object, from which to read the values</param>
        /// <param name="adapter">The database values to update</param>
        protected virtual void MapToAdapter_GroupAssignments(LicenseEditModel model, LicensePropertyAdapter adapter)
        {
            
            // GroupAllocationTypeID is overwritten only when the model's group is positive, so a
            // zero or negative group leaves the adapter's current value in place.
            if (model.EnterpriseConsumption.EnterpriseGroup > 0)
                adapter.GroupAllocationTypeID = (int)model.EnterpriseConsumption.EnterpriseGroup;

            // Unlike the group type, the breach setting is copied every time, whatever its value.
            adapter.GroupAllocationReportingTypeID = model.EnterpriseConsumption.BreachWhen;

            // Set remaining assignments
            if (model.EnterpriseConsumption.AssignmentCountType > 0)
            {
                // When AssignmentCountType is positive, the rollup type comes from LevelValue;
                // otherwise the rollup type takes AssignmentCountType itself, so a count type of 0
                // stores 0.
                adapter.GroupAllocationPurchaseRollupTypeID = model.EnterpriseConsumption.LevelValue;
            }
            else
            {
                adapter.GroupAllocationPurchaseRollupTypeID = model.EnterpriseConsumption.AssignmentCountType;
            }
        }

        /// <summary>
        /// A new value collection replaces whatever the adapter held. A row is added only for a
        /// property that is defined for the model's license type, is present among the model's
        /// custom properties and is marked changed. Each added row is flagged Modify.
        /// </summary>
        private void MapToAdapterCustomProperties(LicenseEditModel model, LicensePropertyAdapter adapter)
        {
            // set up the license property adapter before save
            adapter.SoftwareLicensePropertyValueCollection = new SoftwareLicensePropertyValueCollection();

            IDictionary<string, object> newValues = model.GetCustomProperties();
            var licenseTypeProperties = Session.GetObjectsByField<SoftwareLicenseTypeProperty>("SoftwareLicenseTypeID", model.LicenseType);

            foreach (var property in licenseTypeProperties)
            {
                if (newValues.ContainsKey(property.PropertyName) && model.HasPropertyChanged(property.PropertyName))
                {
                    var rule = new SoftwareLicensePropertyValue();
                    rule.SoftwareLicenseTypePropertyID = property.SoftwareLicenseTypePropertyID;
                    // A value that converts to null is stored as an empty string.
                    rule.PropertyValue = model.GetPropertyValue(property.PropertyName).ConvertTo<string>() ?? string.Empty;
                    rule.ModifyState = DatabaseObject.ModifyStates.Modify;
                    adapter.SoftwareLicensePropertyValueCollection.Add(rule);
                }
            }
        }

        /// <summary>
        /// Only alerts of type 28 get their message formatted with the unknown-user count; other
        /// alerts pass through unchanged. The alerts are materialized with ToList first, so the
        /// message edits are kept in the same objects that FillNotifications receives.
        /// </summary>
        private void LoadNotifications(LicenseEditModel model)
        {
            var alertInfoCollection = DatabaseLayer.Procedures.GetAlertsBySoftwareLicenseIDs(new int[] { model.SoftwareLicenseID }).ToList(); 

            foreach (var alertInfo in alertInfoCollection)
            {
                if (alertInfo.AlertTypeID == 28)
                {
                    // Points the LicenseUnknownUserModel query at the table function called with
                    // this license id, so the query that follows reads that function's first row.
                    // If there is no row, the message keeps its unformatted placeholder.
                    Session.OverrideTableName<LicenseUnknownUserModel>("dbo.GetUnknownUserCountByLicenseIDs({0})", model.SoftwareLicenseID.ToString());
                    var unknownUserInfo = Session.Query<LicenseUnknownUserModel>().FirstOrDefault();
                    if (unknownUserInfo != null)
                    {
                        alertInfo.AlertMessage = string.Format(alertInfo.AlertMessage, unknownUserInfo.UnknownUsersCount);
                    }
                }
            }
            model.Notifications = NotificationModel.FillNotifications(alertInfoCollection);
        }

        /// <summary>
        /// Gets the list of LicenseKeys associated to the given licenseId.
        /// </summary>
        /// <param name="licenseId">The license id. The list of license keys is restricted to this license.</param>
        /// <param name="licenseKeyAllocationMethod">Determines which query to load the keys from (4 = key selection model, otherwise the license keys)</param>
        public IList<KeyValuePair<Object, string>> GetLicenseKeysByLicense(int licenseId, int licenseKeyAllocationMethod)
        {
            // Each branch filters by license in the query and then switches to in-memory
            // enumeration with AsEnumerable before building the key-id/value pairs. A method value
            // of 4 reads the selection model; any other value reads the stored license keys.
            var licenseKeys =
               (licenseKeyAllocationMethod == 4)
               ? this.Session.Query<LicenseKeySelectionModel>()
                   .Where(k => k.SoftwareLicenseID == licenseId)
                   .AsEnumerable()
                   .Select(k => new KeyValuePair<Object, string> (k.KeyID, k.Value))
               : this.Session.Query<SoftwareLicenseKey>()
                   .Where(k => k.SoftwareLicenseID == licenseId)
                   .AsEnumerable()
                   .Select(k => new KeyValuePair<Object, string>(k.SoftwareLicenseKeyID, k.KeyValue));

            return licenseKeys.ToList();
        }

        /// <summary>
        /// Returns true when the same license already has a key with exactly this value.
        /// </summary>
        public bool IsSoftwareLicenseKeyValueExists(int licenseId, string licenseKeyValue)
        {
            return this.Session.Query<SoftwareLicenseKey>().Any(k => k.SoftwareLicenseID == licenseId && k.KeyValue == licenseKeyValue);
        }

        /// <summary>
        /// A key id of 0 saves a new row with Add; any other id saves the existing row with that id
        /// as Modify.
        /// </summary>
        public void SaveLicenseKey(int licenseKeyId, string licenseKeyValue, int licenseId)
        {
            var licenseKey = new SoftwareLicenseKey();
            licenseKey.KeyValue = licenseKeyValue;
            licenseKey.SoftwareLicenseID = licenseId;
            licenseKey.SoftwareLicenseKeyID = licenseKeyId;

            if (licenseKeyId == 0)
            {
                licenseKey.ModifyState = DatabaseObject.ModifyStates.Add;
            }
            else
            {
                licenseKey.ModifyState = DatabaseObject.ModifyStates.Modify;
            }

            this.DatabaseLayer.SoftwareLicenseKey.Save(licenseKey);
        }

        /// <summary>
        /// Only allocations of the given license are scanned, and every one of them is passed to
        /// SaveAll, including those whose key was left unchanged.
        /// </summary>
        public void DeleteLicenseKey(int licenseKeyId, int licenseId)
        {
            SoftwareLicenseAllocationCollection listAllocations = DatabaseLayer.SoftwareLicenseAllocation.GetAllBySoftwareLicenseID(licenseId);

            foreach (SoftwareLicenseAllocation allocation in listAllocations)
            {
                if (allocation.SoftwareLicenseKeyID == licenseKeyId)
                    allocation.SoftwareLicenseKeyIDNullable = null;
            }

            // first Zero out the Key ID in Allocations and Save since Allocations reference a key.
            this.DatabaseLayer.SoftwareLicenseAllocation.SaveAll(listAllocations);
            // Now remove the Key from License property since there is one less license effective
            this.DatabaseLayer.SoftwareLicenseKey.RemoveByID(licenseKeyId);
        }

        #region Fetching static lists as StringWithKeys

        /// <summary>
        /// Resolves the item list from the static lookup by type with no extra filters, then builds
        /// the value through the list-based overload.
        /// </summary>
        StringWithKey<T> UpdateProperty<T>(T key, Type type, StringWithKey<T> oldValue = null)
        {
            var items = m_staticLookup.Lookup(type, null, null);
            return UpdateProperty(key, items, oldValue);
        }

        /// <summary>
        /// When an old value is given, its key is kept over the key argument, so the earlier
        /// selection survives while the item list is refreshed.
        /// </summary>
        StringWithKey<T> UpdateProperty<T>(T key, IEnumerable<KeyValuePair<Object, string>> items, StringWithKey<T> oldValue = null)
        {
            return new StringWithKey<T>(
               oldValue != null ?
               oldValue.Key : key,
               items);
        }

        /// <summary>
        /// Follows the same rule for keeping the old key; keyField and valueField name the
        /// properties of the database objects that supply each item's key and display text.
        /// </summary>
        StringWithKey<T> UpdateProperty<T>(T key, IEnumerable<DatabaseObject> items, string keyField, string valueField, StringWithKey<T> oldValue = null)
        {
            return new StringWithKey<T>(
               oldValue != null ?
               oldValue.Key : key,
               items,
               keyField,
               valueField);
        }

        /// <summary>
        /// Returns the wrapped key, or defaultValue (null unless given) when the wrapper itself is
        /// null.
        /// </summary>
        Nullable<T> GetProperty<T>(StringWithKey<T> value, Nullable<T> defaultValue = new Nullable<T>()) where T : struct
        {
            if (value != null)
                return (value.Key);//can be iether int or Guid.

            return defaultValue;
        }

        /// <summary>
        /// Works on a copy, so the input sequence is left as it was. The None entry is appended
        /// last with key noneKey, 0 by default.
        /// </summary>
        IEnumerable<KeyValuePair<Object, string>> AddNone(IEnumerable<KeyValuePair<Object, string>> list, int noneKey = 0)
        {
            var l = list.ToList();
            l.Add(new KeyValuePair<Object, string>(noneKey, Resources.None));
            return l;
        }

        SoftwareLicenseProductEditModel GetOnlyProduct(LicensePropertyAdapter adapter)
        {
            // A product whose title product id is null is mapped to -1000000001.
            var prods = adapter.LicensedProductsList.Select(prod => prod.IsSoftwareTitleProductIDNull ? -1000000001 : prod.SoftwareTitleProductID).ToList();
            var titleId = prods.FirstOrDefault();
            var changeModel = new ListChanges<int, SoftwareLicenseProductChangesModel>();

            // With exactly one product, that product's id is passed on. With none or several, the
            // id becomes 0 and one change row for product 0 is sent instead, e.g. two products
            // give titleId 0 plus that row.
            if (prods.Count != 1) //empty or multiple (fix ignores change of fulfilledTitle)
            {
                titleId = 0;
                changeModel.Updated.Add(new SoftwareLicenseProductChangesModel() { SoftwareTitleProductID = 0, AddedSoftwareTitleIDs = new int[1], UpgradeToVersionID = -1000000001, DowngradeToVersionID = -1000000001, DowngradeToEditionID = -1000000002 });
            }

            Session.SetChangesTableFunction<SoftwareLicenseProductEditModel, SoftwareLicenseProductChangesModel>("dbo.SoftwareLicenseProductEditModelByID({0}, {1}, @Changes)", changeModel, adapter.LicenseID, titleId);
            // Single throws if the function returns no row or more than one.
            return Session.Query<SoftwareLicenseProductEditModel>().Single();
        }

        /// <summary>
        /// Only null use-rights fields are filled, each with a wrapper keyed -1000000002;
        /// selections that are already set are left untouched.
        /// </summary>
        void SetDefaultUseRightsValues(LicenseEditModel model)
        {
            if (model.UseRights.DowngradeToVersion == null)
            {
                model.UseRights.DowngradeToVersion = new StringWithKey<int>(-1000000002);
            }

            if (model.UseRights.UpgradeToVersion == null)
            {
                model.UseRights.UpgradeToVersion = new StringWithKey<int>(-1000000002);
            }

            if (model.UseRights.DowngradeToEdition == null)
            {
                model.UseRights.DowngradeToEdition = new StringWithKey<int>(-1000000002);
            }
        }


        /// <summary>
        /// Fills the URL template from the tenant setting, replacing the orgId and licenseId
        /// placeholders case-insensitively when each value is non-empty. If a placeholder still
        /// appears after the first character, the link is blanked. For example, a template ending
        /// in "/{licenseId}" with no SaaS license id becomes "".
        /// </summary>
        private void GetSaaSManagerLicenseDetails(LicensePropertyAdapter adapter, LicenseEditModel model)
        {
            string targetURLFormat = GetSaasManagerUIUrlFormat();
            string saasLicenseId = GetSaaSManagerLicenseId(adapter.LicenseID);
            string orgId = GetOrgIdForTenant();
            string targetURL = targetURLFormat;
            if (orgId != null && orgId.Length > 0)
            {
                targetURL = Regex.Replace(targetURL, "{orgId}", orgId, RegexOptions.IgnoreCase);
            }

            if (saasLicenseId != null && saasLicenseId.Length > 0)
            {
                targetURL = Regex.Replace(targetURL, "{licenseId}", saasLicenseId, RegexOptions.IgnoreCase);
            }

            /* If there is no matching license entry then leave the SaasManagerLicenseURL
             * as blank so the Saas Manager Details button will not be rendered.
             */
            if (targetURL.IndexOf("{orgId}", StringComparison.OrdinalIgnoreCase) > 0 ||
                targetURL.IndexOf("{licenseId}", StringComparison.OrdinalIgnoreCase) > 0)
            {
                targetURL = "";
            }

            model.SaasManagerLicenseURL = targetURL;
        }

        private string GetSaasManagerUIUrlFormat()
        {
            string url = "";
            // Setting 226 holds the template; a missing setting gives an empty string.
            var sObject = DatabaseLayer.ComplianceTenantSetting.GetBySettingNameID(226);
            url = sObject !=null ? sObject.SettingValue : string.Empty;
            return url;
        }

        /// <summary>
        /// Returns an empty string when the license is not found or has no SaaS manager id.
        /// </summary>
        private string GetSaaSManagerLicenseId(int licenseID)
        {
            string url = "";
            SoftwareLicense ssObject = DatabaseLayer.SoftwareLicense.GetByID(licenseID);
            if(ssObject != null && ssObject.SaasManagerLicenseID!=null)
            {
                url = ssObject.SaasManagerLicenseID;
            }
            return url;
        }

        private string GetOrgIdForTenant()
        {
            string orgId;
            // Cloud and on-premises multi-tenant setups read the organization id from the database
            // context, returning an empty string when it is unset.
            if (ActionsFactory.TenantActions.IsCloudConfiguration() || ActionsFactory.TenantActions.IsOnPremisesMultiTenantConfiguration())
            {  
                //get organizationID from data base context
                orgId = DatabaseTenantContext.ContextOrganizationID.HasValue ? Convert.ToString(DatabaseTenantContext.ContextOrganizationID) : "";
            }
            else
            {
                //get organizationID from tenant table
                orgId = Convert.ToString(DatabaseLayer.Tenant.GetAll().First().OrganizationID);
            }
            // In other setups the id comes from the first tenant row, and First throws when the
            // tenant table is empty.
            return orgId;
        }
        #endregion
    }
}
