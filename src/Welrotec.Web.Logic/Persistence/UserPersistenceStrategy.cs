using System;
using System.Linq;
using GalveTix.Compliance.Logic.Core.API;
using GalveTix.Compliance.Logic.Core.Impl;
using Welrotec.Web.Data.ViewModels;
using GalveTix.Database.Xpo;
using GalveTix.Compliance.Database.API;
using System.Data;
using Welrotec.Web.Core;
using Welrotec.Web.Core.Persistence;
using Welrotec.Web.Data.ViewModels.Users;
using System.Collections.Generic;
using Welrotec.Web.Core.Models;
using Welrotec.Web.Logic.Services.SystemSettings;
using GalveTix.Database.API;
using Welrotec.Web.Logic.Services.EnterpriseGroups;
using Welrotec.BatchProcessing.Data;
using Polly;

namespace Welrotec.Web.Logic.Persistence
{
    /// <summary>
    /// A persistence handler for the User Detail View.
    /// </summary>
    public class UserPersistenceStrategy :
        DynamicPersistenceStrategy<UserEditModel>
    {
        private ISystemSettingsService m_systemSettings;
        private IEnterpriseGroupsService m_enterpriseGroupsService;

        /// <summary>
        /// Creates the user edit strategy.
        /// </summary>
        /// <param name="databaseLayer">The instance of Compliance Database Layer (Autofac) to be used when accessing the database.</param>
        /// <param name="systemSettings">The instance of SystemSettings (Autofac) to be used</param>
        public UserPersistenceStrategy(IComplianceDatabaseLayer databaseLayer, ISystemSettingsService systemSettings, IEnterpriseGroupsService enterpriseGroupsService)
            : base(databaseLayer)
        {
            Ensure.ArgumentNotNull("system settings", systemSettings);
            Ensure.ArgumentNotNull("enterpriseGroupsService", enterpriseGroupsService);

            m_systemSettings = systemSettings;
            m_enterpriseGroupsService = enterpriseGroupsService;
        }

        /// <summary>
        /// Core Load new implementation
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        protected override UserEditModel LoadEmptyCore(int? type)
        {
            // An adapter for key 0 supplies the defaults and lookup lists for a new user.
            UserPersistence p = new UserPersistence(DatabaseLayer);

            UserPropertyAdapter adapter = p.GetPropertyAdapter(0);
            UserEditModel model = new UserEditModel();

            MapToModel(adapter, model);

            return model;

        }

        /// <summary>
        /// Core Load implementation
        /// </summary>
        /// <param name="key">The object to load is identified by this key.</param>
        /// <returns>A Model representing the in-memory form of the persistent object.</returns>
        protected override UserEditModel LoadCore(int key)
        {
            UserPersistence p = new UserPersistence(DatabaseLayer);
            UserPropertyAdapter pa = p.GetPropertyAdapter(key);
            UserEditModel model = new UserEditModel();
            MapToModel(pa, model);
            // This flag is computed for the loaded key only.
            model.HasResponsibilities = HasResponsibilitiesAndResources(new int[] { key });
            return model;

        }

        /// <summary>
        /// Core Load Multiple implementation
        /// </summary>
        /// <param name="keys">Array of object that can be identified.</param>
        /// <returns>A Model representing the in-memory form of the persistent object.</returns>
        protected override UserEditModel LoadMultipleCore(int[] keys)
        {
            UserPersistence p = new UserPersistence(DatabaseLayer);

            UserEditModel consolidated = null;

            // The callback runs once per adapter. The first adapter seeds the consolidated model
            // with all keys, and each later one is merged into it. If no adapter is produced,
            // consolidated is still null below.
            p.GetPropertyAdapter(pa =>
            {
                if (consolidated == null)
                {
                    consolidated = new UserEditModel(keys);
                    MapToModel(pa, consolidated);
                }
                else
                {
                    UserEditModel model = new UserEditModel();
                    MapToModel(pa, model);
                    ConsolidateModels(consolidated, model);
                }

            }, keys);
            consolidated.HasResponsibilities = HasResponsibilitiesAndResources(keys);
            return consolidated;
        }

        /// <summary>
        /// Core Create implementation
        /// </summary>
        /// <param name="model">The model to persist in the database.</param>
        protected override void CreateCore(UserEditModel model)
        {
            using (var scopedTransaction = Session.DoTransaction())
            {
                UserPersistence p = new UserPersistence(DatabaseLayer);
                UserPropertyAdapter adapter = p.GetPropertyAdapter(0);
                MapToAdapter(model, adapter);
                // Save returns the new user id. Documents and license allocations must be written
                // after it because they need that id.
                model.ComplianceUserId = p.Save(ref adapter);
                UpdateDocuments(model.ComplianceUserId, model);
                UpdateLicenseAllocation(model);
                Session.ExplicitCommitTransaction();
            }
        }
        /// <summary>
        /// This function updates/ creates the license allocation.
        /// </summary>
        /// <param name="model">User Edit model</param>
        private void UpdateLicenseAllocation(UserEditModel model)
        {
            // Call stored procedures only for added and updated licenses.
            if(model.AssociatedLicenses.HasChanges())
            { 
            // Added licenses use their own user id, or fall back to this user. An allocation id of
            // 0 marks them as new. Removed licenses are not handled here.
            var newLicenses = model.AssociatedLicenses.Added.ToArray();

            if (newLicenses.Count() > 0)
            {
                foreach (var license in newLicenses)
                {
                    UpdateLicenseAllocationForUserOrComputer(license, license.ComplianceUserID ?? model.ComplianceUserId, 0);
                }
            }

            var updatedLicenses = model.AssociatedLicenses.Updated.ToArray();
            
            if (updatedLicenses.Count() > 0)
            {
                foreach (var license in updatedLicenses)
                {
                    // Updated licenses pass their stored allocation id, or 0 when they have none.
                    UpdateLicenseAllocationForUserOrComputer(license, license.ComplianceUserID, license.SoftwareLicenseAllocationID ?? 0);
                }
            }
        }
        }
        /// <summary>
        /// This function is responsible for updating license allocation for new or existing licenses.
        /// </summary>
        /// <param name="license">License to be updated.</param>
        /// <param name="complianceUserID">CompliacneUser Id for whom the license is updated. (Following similar coding patter as found in take license method in SOftwareLicensePersistence.cs</param>
        /// <param name="softwareLicenseAllocationID">If the License id already associated to item, then this value is meaningful, otherwise it should be zero</param>
        private void UpdateLicenseAllocationForUserOrComputer(UserLicensesConsumptionModel license, int? complianceUserID, int softwareLicenseAllocationID)
        {
            // importantly first you need to check SoftwareLicenseAllocation table for allocation and determine
            var currAllocation = ((IDatabaseLayer)this.DatabaseLayer).Session.Query<SoftwareLicenseAllocation>().Where(sla => sla.SoftwareLicenseAllocationID == softwareLicenseAllocationID).FirstOrDefault();
            Boolean computerAllocationFound = false;

            // An allocation tied to a computer stays tied to that computer. Every other case,
            // including id 0 with no matching row, goes to the user procedure.
            if ((currAllocation != null) && (currAllocation.ComplianceComputerIDNullable.HasValue))
            {
                computerAllocationFound = true;
            }

            if (computerAllocationFound)
            {
                // it means consumer type - user or computer
                Session.ExecuteProcedure("dbo.UpdateLicenseAllocationBySoftwareLicenseIDComputerID", softwareLicenseAllocationID, license.SoftwareLicenseID, currAllocation.ComplianceComputerID, null, null, 1, license.SoftwareLicenseAllocationStatus);
            }
            else
            {
                // For user license allocation
                Session.ExecuteProcedure("dbo.UpdateLicenseAllocationBySoftwareLicenseIDUserID", softwareLicenseAllocationID, license.SoftwareLicenseID, complianceUserID, null, 1, license.SoftwareLicenseAllocationStatus);
            }
              
        }
        private void FillUsertDocuments(UserPropertyAdapter adapter, UserEditModel model)
        {
            // Related documents are attached as a modified child adapter only when the document
            // list changed.
            if (model.DocumentChanges.HasChanges())
            {
                DocumentCommonHelper helper = new DocumentCommonHelper(DatabaseLayer);
                UserRelatedDocumentsPersistence udp = new UserRelatedDocumentsPersistence(DatabaseLayer);
                UserRelatedDocumentsPropertyAdapter rda = udp.GetRelatedDocuments(adapter.UserID);
                rda.RelatedDocuments = helper.RelatedDocuments(model.DocumentChanges, DocumentOwnerObjectType.User, adapter.UserID);
                adapter.ModifiedChildPropertyAdapters.Add(rda);
            }
        }
        private void UpdateDocuments(int complianceUserId, UserEditModel model)
        {
            // Called after saving, so a newly created user's documents use the id that Save
            // returned.
            DocumentCommonHelper helper = new DocumentCommonHelper(DatabaseLayer);
            helper.UpdateDocuments(model.DocumentChanges, DocumentOwnerObjectType.User, complianceUserId);
        }
        /// <summary>
        /// Core Update Implementation
        /// </summary>
        /// <param name="key">The object to update is identified by this variable.</param>
        /// <param name="model">The updated model whose values must be persisted in the database.</param>
        protected override void UpdateCore(int key, UserEditModel model)
        {
            using (Session.DoTransaction())
            {
                // Get adapter
                UserPersistence p = new UserPersistence(DatabaseLayer);

                // Get the property adapters to update.
                bool isMultiEdit = model.IsMultiEdit;
                // For a multi-edit, the posted Ids are used and the key argument is ignored.
                int[] keys = isMultiEdit ? model.Ids : new int[] { key };

                UserPropertyAdapter adapter;
                if (isMultiEdit)
                {
                    adapter = p.GetPropertyAdapter(model.Ids);
                }
                else
                {
                    adapter = p.GetPropertyAdapter(key);
                }

                // Update the object if there are no concurrency conflicts.   
                adapter.ModifiedProperties = model.ModifiedProperties;

                // Built from the current stored state, this model serves as the original in the
                // merge and as the source of the read-only check.
                UserEditModel conflictModel = new UserEditModel();
                MapToModel(adapter, conflictModel);

                // If the user does not have access to "Detail", the model will be ReadOnly.
                EnsureAllowed(!conflictModel.IsReadOnly);

                List<ConcurrencyConflict> conflicts = null;
                if (Concurrency.TryMerge(model, model, conflictModel, out conflicts))
                {
                    // A single edit maps and saves directly, then writes documents and license
                    // allocations.
                    if (!model.IsMultiEdit)
                    {
                        MapToAdapter(model, adapter);
                        model.ComplianceUserId = p.Save(ref adapter, keys);
                        UpdateDocuments(model.ComplianceUserId, model);
                        UpdateLicenseAllocation(model);
                    }
                    else
                    {
                        // A multi-edit rebuilds each user's model from its own adapter, applies
                        // the consolidated changes and maps it back. Documents and license
                        // allocations are not written on this path.
                        p.Save(singleObjectPropertyAdapter =>
                        {
                            UserEditModel singleObjectModel = new UserEditModel();
                            MapToModel(singleObjectPropertyAdapter, singleObjectModel);

                            UpdateFromConsolidatedModel(model, singleObjectModel);
                            MapToAdapter(singleObjectModel, singleObjectPropertyAdapter);
                            
                        }, ref adapter, keys);

                    }
                   
                    Session.ExplicitCommitTransaction();
                }
                else
                {
                    // There are conflicts
                    throw new NotSupportedException("Handling of concurrency conflicts is not supported.");
                }
            }
        }

        public void DeleteMany(int[] keys)
        {
            using (Session.DoTransaction())
            {
                UserPersistence persistence = new UserPersistence(DatabaseLayer);
                // All users are deleted in one transaction, so a failure commits none of them.
                persistence.ComplianceUserDeleteByUserIDs(keys);
                Session.ExplicitCommitTransaction();
            }
        }

        protected override void DeleteCore(int key)
        {
            UserPersistence p = new UserPersistence(DatabaseLayer);
            p.ComplianceUserDeleteByUserIDs(key);
        }

        /// <summary>
        /// Performs mapping from User Adapter to the User view model
        /// </summary>
        /// <param name="adapter">User Property adapter</param>
        /// <param name="model">The object to map this to is identified by this variable</param>
        protected virtual void MapToModel(UserPropertyAdapter adapter, UserEditModel model)
        {
            // Any access level other than Edit makes the model read-only.
            model.IsReadOnly = (adapter.AccessAllowed != PropertyAdapterAccess.Edit);
            model.ComplianceUserId = adapter.IDValue;
            model.FirstName = adapter.FirstName;
            model.MiddleName = adapter.MiddleName;
            model.LastName = adapter.LastName;
            model.FullName = adapter.ComplianceUser.UserName;
            model.Suffix = new StringWithKey<int>(adapter.UserSuffixID, adapter.UserSuffixList);
            model.ComplianceUserStatus = new StringWithKey<int>(adapter.UserStatusID, adapter.UserStatusList);
            model.UserTitle = new StringWithKey<int>(adapter.UserTitleID, adapter.UserTitleList);
            model.JobTitle = adapter.JobTitle;
            model.EmployeeId = adapter.EmployeeNumber;
            model.EmploymentStatus = new StringWithKey<int>(adapter.EmploymentStatusID, adapter.EmploymentStatusList);
            model.ManagerUserId = adapter.ComplianceUser.ManagerIDNullable;
            model.Manager = adapter.Manager.UserName;
            model.AccountName = adapter.SAMAccountName;
            model.DomainId = adapter.ComplianceUser.ComplianceDomainIDNullable;
            model.Domain = adapter.Domain.QualifiedName;
            model.LastInventorySource = adapter.InventoryAgent;
            model.Email = adapter.Email;
            model.AlternateEmail = adapter.AlternateEmail;
            model.Phone = adapter.BusinessPhoneNumber;
            model.Fax = adapter.FaxPhoneNumber;
            model.Mobile = adapter.MobilePhoneNumber;
            model.StreetAddress = adapter.Address_Street;
            model.City = adapter.Address_City;
            model.State = adapter.Address_State;
            model.PostalCode = adapter.Address_ZIP;
            model.Country = adapter.Address_Country;
            model.CreatedBy = adapter.CreationUser;

            // A null creation or update date leaves the model's value unset instead of converting
            // a default.
            if (adapter.CreationDate != null)
            {
                model.CreationDate = m_systemSettings.ConvertToOperatorTimeZoneFromLocal((DateTime)adapter.CreationDate);
            }

            model.LastUpdatedBy = adapter.UpdatedUser;
            if (adapter.UpdatedDate != null)
            {
                model.LastUpdatedDate = m_systemSettings.ConvertToOperatorTimeZoneFromLocal((DateTime)adapter.UpdatedDate);
            }
            
            model.EnterpriseGroups.LocationPath = adapter.Location.Path;
            model.EnterpriseGroups.LocationGroupExID = adapter.ComplianceUser.LocationIDNullable;
            model.EnterpriseGroups.CorporateUnitPath = adapter.Department.Path;
            model.EnterpriseGroups.CorporateUnitGroupExID = adapter.ComplianceUser.BusinessUnitIDNullable;
            model.EnterpriseGroups.CostCenterPath = adapter.CostCenter.Path;
            model.EnterpriseGroups.CostCenterGroupExID = adapter.ComplianceUser.CostCenterIDNullable;
            // The localized category path is used when it exists, otherwise the stored path.
            model.EnterpriseGroups.CategoryPath = m_enterpriseGroupsService.GetGroupExPathI18N(adapter.Category.GroupID) ?? adapter.Category.Path;
            model.EnterpriseGroups.CategoryGroupExID = adapter.ComplianceUser.CategoryIDNullable;

            CustomPropertyHelper.LoadCustomPropertiesFromAdapter(model, adapter);
            
        }

        /// <summary>
        /// Performs mapping from User view model to the User Adapter
        /// </summary>
        /// <param name="model">User Edit model</param>
        /// <param name="adapter">User Property Adapter</param>
        protected virtual void MapToAdapter(UserEditModel model, UserPropertyAdapter adapter)
        {
            adapter.FirstName = model.FirstName;
            adapter.MiddleName = model.MiddleName;
            adapter.LastName = model.LastName;
            // An empty FullName is rebuilt from the non-empty name parts joined by single spaces.
            // For example, "Ann", null and "Lee" give "Ann Lee".
            if (!string.IsNullOrEmpty(model.FullName))
            {
                adapter.ComplianceUser.UserName = model.FullName;
            }
            else
            {
                adapter.ComplianceUser.UserName = string.Join(" ", new[] { model.FirstName, model.MiddleName, model.LastName }.Where(s => !string.IsNullOrEmpty(s)));
            }
            adapter.UserStatusID = model.ComplianceUserStatus.Key;
            adapter.UserSuffixID = model.Suffix.Key;
            adapter.UserTitleID = model.UserTitle.Key;
            adapter.JobTitle = model.JobTitle;
            adapter.EmployeeNumber = model.EmployeeId;
            adapter.EmploymentStatusID = model.EmploymentStatus.Key;
            // A null or zero manager id leaves adapter.ManagerID as loaded, while the nullable
            // below still receives the model value as posted.
            if (model.ManagerUserId != null)
            {
                if (model.ManagerUserId != 0)
                {
                    adapter.ManagerID = model.ManagerUserId.Value;
                }
            }

            // ComplianceUser.ManagerIDNullable is not automatically updated when UserPropertyAdapter.ManagerID is updated.
            // So I force the update using this property. I think this is an artifact of the way we do the data layer persistence.
            adapter.ComplianceUser.ManagerIDNullable = model.ManagerUserId;
            
            adapter.SAMAccountName = model.AccountName;
            // A null or zero domain id leaves the adapter's domain ids as loaded.
            if (model.DomainId != null)
            {
                if (model.DomainId != 0)
                {
                    adapter.Domain.ComplianceDomainID = model.DomainId.Value;
                    adapter.DomainID = model.DomainId.Value;
                }
            }

            // ComplianceUser.ComplianceDomainIDNullable is not automatically updated when UserPropertyAdapter.DomainID is updated.
            // See the ManagerIDNullable comment above for why this force update is needed.
            adapter.ComplianceUser.ComplianceDomainIDNullable = model.DomainId;

            adapter.InventoryAgent = model.LastInventorySource;
            adapter.Email = model.Email;
            adapter.AlternateEmail = model.AlternateEmail;
            adapter.BusinessPhoneNumber = model.Phone;

            adapter.FaxPhoneNumber = model.Fax;
            adapter.MobilePhoneNumber = model.Mobile;
            adapter.Address_Street = model.StreetAddress;
            adapter.Address_City = model.City;
            adapter.Address_State = model.State;
            adapter.Address_ZIP = model.PostalCode;
            adapter.Address_Country = model.Country;

            // The Location object for the user is mapped to an adapter. Depending on whether LocationGroupExID is key or empty, either create new Group ex or return existing.
            adapter.Location = string.IsNullOrEmpty(model.EnterpriseGroups.LocationGroupExID) ? new GroupEx(-1) : 
                                                                                        Session.Query<GroupEx>().First(x => (x.GroupExID == model.EnterpriseGroups.LocationGroupExID));
                       
            // Same as above
            adapter.Department = string.IsNullOrEmpty(model.EnterpriseGroups.CorporateUnitGroupExID) ? new GroupEx(-1) :
                                                                                        Session.Query<GroupEx>().First(x => (x.GroupExID == model.EnterpriseGroups.CorporateUnitGroupExID));

            // Same as above
            adapter.CostCenter = string.IsNullOrEmpty(model.EnterpriseGroups.CostCenterGroupExID) ? new GroupEx(-1) :
                                                                                        Session.Query<GroupEx>().First(x => (x.GroupExID == model.EnterpriseGroups.CostCenterGroupExID));

            // Same as above
            adapter.Category = string.IsNullOrEmpty(model.EnterpriseGroups.CategoryGroupExID) ? new GroupEx(-1) :
                                                                                        Session.Query<GroupEx>().First(x => (x.GroupExID == model.EnterpriseGroups.CategoryGroupExID));

            adapter.ComplianceUser.LocationIDNullable = model.EnterpriseGroups.LocationGroupExID;            
            adapter.ComplianceUser.BusinessUnitIDNullable = model.EnterpriseGroups.CorporateUnitGroupExID;
            adapter.ComplianceUser.CostCenterIDNullable = model.EnterpriseGroups.CostCenterGroupExID;
            adapter.ComplianceUser.CategoryIDNullable = model.EnterpriseGroups.CategoryGroupExID;
            MapToAdapterCustomProperties(model, adapter);
            FillUsertDocuments(adapter, model);
        }

        /// <summary>
        /// Takes the changed Custom Properties from the model and instantiates a collection of ComplianceUserPropertyValue on the adapter.
        /// </summary>
        /// <param name="model">User Edit model</param>
        /// <param name="adapter">User Property Adapter</param>
        private void MapToAdapterCustomProperties(UserEditModel model, UserPropertyAdapter adapter)
        {
            // The collection is rebuilt on every call. Only custom properties present in the model
            // and marked as changed are added.
            adapter.ComplianceUserPropertyValueCollection = new ComplianceUserPropertyValueCollection();
            IDictionary<string, object> customFields = model.GetCustomProperties();

            // All user type properties are read, and those the model does not carry are skipped.
            List<ComplianceUserTypeProperty> customFieldsProperties = this.Session.GetAllObjects<ComplianceUserTypeProperty>();

            foreach (var customFieldProperty in customFieldsProperties)
            {
                if (customFields.ContainsKey(customFieldProperty.PropertyName) && model.HasPropertyChanged(customFieldProperty.PropertyName) == true)
                {
                    ComplianceUserPropertyValue complianceUserPropertyValue = new ComplianceUserPropertyValue();
                    complianceUserPropertyValue.ComplianceUserTypePropertyID = customFieldProperty.ComplianceUserTypePropertyID;
                    // Values are stored as strings, and a null value becomes an empty string.
                    complianceUserPropertyValue.PropertyValue = Conversion.ConvertTo<string>(model.GetPropertyValue(customFieldProperty.PropertyName)) ?? String.Empty;
                    complianceUserPropertyValue.ModifyState = DatabaseObject.ModifyStates.Modified;

                    adapter.ComplianceUserPropertyValueCollection.Add(complianceUserPropertyValue);
                }
            }
        }

        public bool HasResponsibilitiesAndResources(int[] userIds)
        {
            UserPersistence p = new UserPersistence(DatabaseLayer);
            // A single flag covers the whole set of ids, not each user separately.
            return p.CountResponsibilitiesAndResourcesByUserIDs(userIds);
        }
    }
}
