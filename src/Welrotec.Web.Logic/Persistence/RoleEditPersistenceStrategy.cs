using GalveTix.Compliance.Database.API;
using GalveTix.Compliance.Logic.Core.API;
using GalveTix.Compliance.Logic.Core.Impl;
using System;
using System.Linq;
using Welrotec.LicenseManagement;
using Welrotec.Web.Core;
using Welrotec.Web.Data.ViewModels;
using System.Collections.Generic;

namespace Welrotec.Web.Logic.Persistence
{
    /// <summary>
    /// Represents the Role Edit DialogCommand's data persistence strategy.
    /// </summary>
    public class RoleEditPersistenceStrategy : DynamicPersistenceStrategy<RoleEditModel>
    {
        /// <summary>
        /// this is the count of root nodes in the group ex table.
        /// </summary>
        private const int defaultGroupExRootCount = 5;

        /// <summary>
        /// Creates a new <see cref="RoleEditPersistenceStrategy"/>
        /// </summary>
        /// <param name="databaseLayer">Current instance of <see cref="IComplianceDatabaseLayer"/></param>
        public RoleEditPersistenceStrategy(IComplianceDatabaseLayer databaseLayer)
            : base(databaseLayer)
        {
        }

        /// <summary>
        /// Initializes an empty Model
        /// </summary>
        /// <param name="type">Unused parameter</param>
        /// <returns>New Model</returns>
        protected override RoleEditModel LoadEmptyCore(int? type)
        {
            RoleEditModel viewModel = new RoleEditModel();
            MapToModel(viewModel);
            return viewModel;
        }

        /// <summary>
        /// Loads the data from the database and returns it in a view model.
        /// </summary>
        /// <param name="key">Unique identifier</param>
        /// <returns>Model with role data</returns>
        protected override RoleEditModel LoadCore(int key)
        {
            // Keys must be positive. A role that is not found fails through Ensure rather than
            // returning an empty model.
            Ensure.ArgumentPositive("key", key);

            var existingRole = DatabaseLayer.RoleI18N.GetByGroupID(key);
            Ensure.ArgumentNotNull("existingRole", existingRole);

            var coreImpl = new CoreImpl(this.DatabaseLayer);
            var rightInfoCollection = coreImpl.RightsGetAllByGroup(existingRole.GroupID);

            var viewModel = new RoleEditModel();
            MapToModel(existingRole, rightInfoCollection, viewModel);

            return viewModel;
        }

        /// <summary>
        /// Prepopulates the view model in case of create scenario.
        /// </summary>
        /// <param name="roleEditModel">The Role edit model.</param>
        private void MapToModel(RoleEditModel roleEditModel)
        {
            // The create scenario maps with no role and no rights, so only the access rights list
            // gets populated.
            this.MapToModel(null, null, roleEditModel);
        }

        /// <summary>
        /// Map the database data to the model
        /// </summary>
        /// <param name="existingRole">Role to use</param>
        /// <param name="rightInfoCollection">Default rights by group</param>
        /// <param name="roleEditModel">Model to update</param>
        private void MapToModel(RoleI18N existingRole, RightInfoCollection rightInfoCollection, RoleEditModel roleEditModel)
        {
            if (existingRole != null)
            {
                roleEditModel.RoleID = existingRole.GroupID;
                roleEditModel.RoleName = existingRole.Name;
                try
                {
                    // The stored description may contain a {0} placeholder, which is filled with
                    // the licensed product name. A null description is formatted as an empty
                    // string.
                    roleEditModel.Description = string.Format((existingRole.Description ?? ""), License.CurrentLicense.GetProductName());
                }
                catch (FormatException)
                {
                    // Braces that are not valid format items make string.Format throw. In that
                    // case the raw text is shown unformatted, so loading a role never fails
                    // because of its description.
                    roleEditModel.Description = existingRole.Description;
                }
                roleEditModel.IsBuiltIn = existingRole.IsBuiltIn;
            }
            if (rightInfoCollection != null)
            {
                // Only rights with a specified scope group contribute ownership. Their IDs are
                // passed as strings.
                FillOwnerShipInformation((from a in rightInfoCollection
                                          where a.ScopeGroupIDSpecified
                                          select a.ScopeGroupID.ToString()).ToArray(), roleEditModel);
            }
            // In the create path, rightInfoCollection is null, so the access rights are built
            // without any stored rights.
            roleEditModel.RoleAccessRights = AccessRightUtil.GetFeatureInformation(rightInfoCollection).ToList();
        }

        /// <summary>
        ///  Populate the model with the access rights from database
        /// </summary>
        /// <param name="roleEditModel">Model to update</param>
        protected override void RefreshModelCore(RoleEditModel roleEditModel)
        {
            if (roleEditModel == null)
            {
                return;
            }
            // A refresh only re-derives the access rights from the model's own list. It does not
            // read the database.
            MapToModel_Volatile(roleEditModel);
        }

        /// <summary>
        /// Update the role edit model volatile data 
        /// </summary>
        /// <param name="roleEditModel">Model to update</param>
        private void MapToModel_Volatile(RoleEditModel roleEditModel)
        {
            roleEditModel.RoleAccessRights = AccessRightUtil.GetFeatureInformation(roleEditModel.RoleAccessRights).ToList();
        }

        /// <summary>
        /// Fills the Ownership information.
        /// </summary>
        /// <param name="groupIds">List of group ids</param>
        /// <param name="roleEditModel"> RoleEditModel </param>
        private void FillOwnerShipInformation(string[] groupIds, RoleEditModel roleEditModel)
        {
            // With no scoped rights, ownership keeps its defaults and the database is not queried.
            if (groupIds.Length == 0)
            {
                return;
            }

            var participatingGroups = this.DatabaseLayer.Procedures.GroupExGetManyByIDWithRoots(groupIds);
            // Fewer rows than defaultGroupExRootCount, or no result at all, is treated as missing
            // root nodes and aborts the load.
            if (participatingGroups == null || participatingGroups.Count < defaultGroupExRootCount)
            {
                throw new Exception("No enterprise group root nodes found!");
            }

            for (int i = 0; i < participatingGroups.Count; i++)
            {
                GroupEx groupExItem = participatingGroups[i];
                // Only non-business-view rows fill the ownership fields. If several rows share a
                // group type, the last one in the result wins.
                if (!groupExItem.BusinessView)
                {
                    switch ((EGroupType)groupExItem.GroupTypeID)
                    {
                        case EGroupType.Location:
                            roleEditModel.Ownership.LocationGroupExID = groupExItem.GroupExID;
                            roleEditModel.Ownership.LocationPath = groupExItem.Path;
                            break;
                        case EGroupType.CorporateUnit:
                            roleEditModel.Ownership.CorporateUnitGroupExID = groupExItem.GroupExID;
                            roleEditModel.Ownership.CorporateUnitPath = groupExItem.Path;
                            break;
                        case EGroupType.CostCenter:
                            roleEditModel.Ownership.CostCenterGroupExID = groupExItem.GroupExID;
                            roleEditModel.Ownership.CostCenterPath = groupExItem.Path;
                            break;
                        case EGroupType.Category:
                            roleEditModel.Ownership.CategoryGroupExID = groupExItem.GroupExID;
                            roleEditModel.Ownership.CategoryPath = groupExItem.Path;
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Creates a new role in the database.
        /// </summary>
        /// <param name="model">The role edit view model.</param>
        protected override void CreateCore(RoleEditModel model)
        {
            // Use a transaction to ensure that all the create operations are completed or none of them will be performed.
            DatabaseLayer.BeginTransaction();
            try
            {
                // Step 1: Get limitations
                var myBusinessViews = this.DatabaseLayer.Procedures.GroupExtendedGetAccessibleBusinessView(!AccessRightHelper.HasAccess("Security", "bypass"));
                Ensure.NotNull("myBusinessViews", myBusinessViews);

                var roleGroup = myBusinessViews.Where(a => a.GroupType == EGroupType.Role).FirstOrDefault();
                Ensure.NotNull("roleGroup", roleGroup);

                // Create the new role.
                var gPersistence = new GroupPersistence(this.DatabaseLayer);
                // The new role is created under the first Role-type business-view group visible to
                // the user. If none is found, Ensure fails and the transaction is rolled back.
                var createdRole = gPersistence.Create(roleGroup.GroupID, model.RoleName);
                Ensure.ArgumentNotNull("createdRole", createdRole);
                // RoleID must be set before SaveDescription, because the procedure call uses
                // model.RoleID.
                model.RoleID = createdRole.GroupID;
                SaveDescription(model);

                // Save Right Information for the newly created role.
                SaveRightInformation(model, createdRole);

                // Commit Transaction as we have suceeded in the operations
                DatabaseLayer.CommitTransaction();
            }
            catch
            {
                // Rollback Transaction as we have encountered a failure.
                DatabaseLayer.RollbackTransaction();
                // A bare throw after the rollback rethrows the original exception with its stack
                // trace intact.
                throw;
            }
        }

        /// <summary>
        /// Saves the Role's description
        /// </summary>
        /// <param name="model">Role edit model</param>
        private void SaveDescription(RoleEditModel model)
        {
            // The procedure's arguments are passed by position, in the order role ID, then
            // description.
            Session.ExecuteProcedure("dbo.GroupExUpdateComments", new object[] { model.RoleID, model.Description });
        }

        /// <summary>
        /// Saves the Right Information.
        /// </summary>
        /// <param name="model">The role edit model.</param>
        /// <param name="currentRole">The role.</param>
        private void SaveRightInformation(RoleEditModel model, GroupExtended currentRole)
        {
            IComplianceCore complianceCore = new CoreImpl(this.DatabaseLayer);

            RightInfoCollection rights = null;

            // When copying, the copied role's rights become the baseline. They are then edited and
            // saved under the current role's GroupID, not the copied one.
            if (model.CopiedGroupId > 0)
            {
                rights = complianceCore.RightsGetAllByGroup(model.CopiedGroupId);
            }
            else
            {
                rights = complianceCore.RightsGetAllByGroup(currentRole.GroupID);
            }

            // Both steps edit the same collection in memory. Ownership runs first, then features,
            // and nothing is written until RightsSaveAllByGroup below.
            this.SaveOwnerShipInformation(model, currentRole, rights);
            this.SaveFeatureInformation(model, currentRole, rights);

            // Save the rights for the role.
            complianceCore.RightsSaveAllByGroup(currentRole.GroupID, rights);
        }

        /// <summary>
        /// Method to save Features.
        /// Update or add features based on role edit model.
        /// </summary>
        /// <param name="model"> The role edit model.</param>
        /// <param name="currentRole"> The role.</param>
        /// <param name="rights">Right information.</param>
        private void SaveFeatureInformation(RoleEditModel model, GroupExtended currentRole, RightInfoCollection rights)
        {
            Ensure.ArgumentNotNull("model", model);
            Ensure.ArgumentNotNull("createdRole", currentRole);
            var accessRightsRoleDefinition = AccessRightUtil.GetFeatureInformation(rights).ToList();
            foreach (AccessRight accessRight in model.RoleAccessRights)
            {
                var matchingAccessRightFromDefinition = accessRightsRoleDefinition.Where(a => a.Name == accessRight.Name).FirstOrDefault();
                if (matchingAccessRightFromDefinition != null)
                {
                    // An unchanged non-custom privilege is skipped so its stored rights stay as
                    // they are. Custom privileges are always reprocessed, because their
                    // per-feature levels can change while the type stays the same.
                    if (accessRight.PrivilegeType != PrivilegeType.Custom && accessRight.PrivilegeType == matchingAccessRightFromDefinition.PrivilegeType)
                    {
                        continue;
                    }
                }

                // If there has been update in Privilege Type of the access right, remove the current rights and then add the new rights.
                var matchingAccessRightFromAccessRightUtil = AccessRightUtil.GetAccessRight(accessRight.Name, accessRight.PrivilegeType);
                // FeatureSets is indexed by the selected privilege type. If that type has no
                // features, the access right is skipped and the existing rights are left
                // untouched.
                var defaultFeatureSetForPrivilegeType = matchingAccessRightFromAccessRightUtil.FeatureSets[accessRight.PrivilegeType];
                if (defaultFeatureSetForPrivilegeType == null || !defaultFeatureSetForPrivilegeType.Any())
                {
                    continue;
                }
                if (accessRight.PrivilegeType != PrivilegeType.Custom)
                {
                    // All rights of the privilege's feature set are cleared first. Only features
                    // at AccessLevel Yes are then re-added, so every other feature ends with no
                    // right row at all rather than an explicit deny.
                    RemoveExistingFeatureRights(rights, defaultFeatureSetForPrivilegeType);

                    // Save all the non-denied features only. If a privilege (such as 'Full' in the case of 'Compliance Administration') is left unpopulated, it is not saved in the database.
                    var nonDeniedFeatures = defaultFeatureSetForPrivilegeType.Where(feature => feature.AccessLevel == AccessFeatureState.Yes).ToList();
                    foreach (var accessFeature in nonDeniedFeatures)
                    {
                        AddRights(rights, currentRole.GroupID, accessFeature, false);
                    }
                }
                else
                {
                    if (accessRight.CustomFeatureSet == null || accessRight.CustomFeatureSet.Count() == 0)
                    {
                        continue;
                    }

                    // Create custom feature set which has access level and other properties from custom privilege.
                    var customFeatureSet = from customFeature in accessRight.CustomFeatureSet
                                           join defaultFeature in defaultFeatureSetForPrivilegeType on customFeature.Name equals defaultFeature.Name
                                           select new AccessFeature
                                           {
                                               AccessLevel = customFeature.AccessLevel,
                                               ActionClass = defaultFeature.ActionClass,
                                               DisplayName = defaultFeature.DisplayName,
                                               GroupName = defaultFeature.GroupName,
                                               MinimumPrivilegeType = defaultFeature.MinimumPrivilegeType,
                                               Name = defaultFeature.Name,
                                               ResourceName = defaultFeature.ResourceName,
                                               DependentAccessFeatures = defaultFeature.DependentAccessFeatures
                                           };
                    if (customFeatureSet == null || !customFeatureSet.Any())
                    {
                        continue;
                    }

                    foreach (var customFeature in customFeatureSet)
                    {
                        var matchingAccessRightCustomFeature = matchingAccessRightFromDefinition.FeatureSets.ContainsKey(PrivilegeType.Custom)
                            ? matchingAccessRightFromDefinition.FeatureSets[PrivilegeType.Custom].Where(a => a.Name == customFeature.Name).FirstOrDefault()
                            : null;

                        // The old right is removed only when the stored definition already has a
                        // custom feature with this name.
                        if (matchingAccessRightCustomFeature != null)
                        {
                            RemoveExistingFeature(rights, customFeature);
                        }

                        // Yes adds a grant and No adds an explicit deny row. Any other level adds
                        // nothing, so the feature ends up unset.
                        switch (customFeature.AccessLevel)
                        {
                            case AccessFeatureState.Yes:
                                AddRights(rights, currentRole.GroupID, customFeature, false);
                                break;

                            case AccessFeatureState.No:
                                AddRights(rights, currentRole.GroupID, customFeature, true);
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds the right in the passed collection. for the passed groupid.
        /// </summary>
        /// <param name="rights">The rights collection to which we need to add the new rights</param>
        /// <param name="groupId">The group Id for which we need to add this new right</param>
        /// <param name="feature">right information</param>
        /// <param name="isDenied">if set to <c>true</c> [is denied].</param>
        private static void AddRights(RightInfoCollection rights, int groupId, AccessFeature feature, bool isDenied)
        {
            // Dependent features receive the same isDenied flag as the feature they belong to.
            rights.Add(new RightInfo(groupId, feature.ResourceName, feature.ActionClass, isDenied));
            if (feature.DependentAccessFeatures != null)
            {
                foreach (var dependentFeature in feature.DependentAccessFeatures)
                {
                    rights.Add(new RightInfo(groupId, dependentFeature.ResourceName, dependentFeature.ActionClass, isDenied));
                }
            }
        }

        /// <summary>
        /// Removes the existing feature rights from the collection.
        /// </summary>
        /// <param name="rights">The rights collection from which we need to remove the existing rights.</param>
        /// <param name="featureSet">The feature set to remove.</param>
        private static void RemoveExistingFeatureRights(RightInfoCollection rights, IEnumerable<AccessFeature> featureSet)
        {
            if (featureSet == null || !featureSet.Any())
            {
                return;
            }

            foreach (var feature in featureSet)
            {
                RemoveExistingFeature(rights, feature);
            }
        }

        private static void RemoveExistingFeature(RightInfoCollection rights, AccessFeature feature)
        {
            // Only the first right whose RightName matches is removed per call. The same applies
            // to each dependent feature.
            var featureRight = rights.Where(a => a.RightName == feature.Name).FirstOrDefault();
            if (featureRight != null)
            {
                rights.Remove(featureRight);
            }

            if (feature.DependentAccessFeatures != null)
            {
                foreach (var dependentFeature in feature.DependentAccessFeatures)
                {
                    var dependentFeatureRight = rights.Where(a => a.RightName == dependentFeature.Name).FirstOrDefault();
                    if (dependentFeatureRight != null)
                    {
                        rights.Remove(dependentFeatureRight);
                    }
                }
            }
        }

        /// <summary>
        /// Saves the ownership information.
        /// </summary>
        /// <param name="roleEditModel">The role edit model object</param>
        /// <param name="currentRole">The reference to the role about to be updated.</param>
        /// <param name="rights">right information</param>
        private void SaveOwnerShipInformation(RoleEditModel roleEditModel, GroupExtended currentRole, RightInfoCollection rights)
        {
            Ensure.ArgumentNotNull("roleEditModel", roleEditModel);
            Ensure.ArgumentNotNull("currentRole", currentRole);

            // Remove Businessview rights from existing rights, since will add new businessview rights for new role.
            if (rights != null && rights.Count > 0)
            {
                for (int i = 0; i < rights.Count; i++)
                {
                    if (rights[i].ResourceName == "CMEnterprise")
                    {
                        // Stepping i back after RemoveAt keeps the element that shifted into slot
                        // i from being skipped. Every CMEnterprise right is removed here before
                        // the new ownership rights are added below.
                        rights.RemoveAt(i);
                        i--;
                    }
                }
            }

            var groupExGroupIds = new List<string>();
            if (!String.IsNullOrEmpty(roleEditModel.Ownership.LocationGroupExID))
            {
                groupExGroupIds.Add(GetGroupIdByGroupExId(roleEditModel.Ownership.LocationGroupExID).ToString());
            }

            if (!String.IsNullOrEmpty(roleEditModel.Ownership.CorporateUnitGroupExID))
            {
                groupExGroupIds.Add(GetGroupIdByGroupExId(roleEditModel.Ownership.CorporateUnitGroupExID).ToString());
            }

            if (!String.IsNullOrEmpty(roleEditModel.Ownership.CostCenterGroupExID))
            {
                groupExGroupIds.Add(GetGroupIdByGroupExId(roleEditModel.Ownership.CostCenterGroupExID).ToString());
            }

            if (!String.IsNullOrEmpty(roleEditModel.Ownership.CategoryGroupExID))
            {
                groupExGroupIds.Add(GetGroupIdByGroupExId(roleEditModel.Ownership.CategoryGroupExID).ToString());
            }

            // With no ownership selected, the role gets a single unscoped CMEnterprise read right,
            // which is the full business view.
            if (groupExGroupIds.Count() == 0)
            {
                // No ownership selection found, hence assign full business view to current role.
                RightInfo rightInfo = new RightInfo(currentRole.GroupID, "CMEnterprise", "read", false);
                rights.Add(rightInfo);
                return;
            }

            var participatingGroups = this.DatabaseLayer.Procedures.GroupExGetManyByIDWithRoots(groupExGroupIds.ToArray());
            // The same root-count rule as on load applies. Fewer rows than defaultGroupExRootCount
            // throws, which rolls back the surrounding transaction.
            if (participatingGroups == null || participatingGroups.Count < defaultGroupExRootCount)
            {
                throw new Exception("No enterprise group root nodes found!");
            }

            // Rows are grouped by group type. A type with a single row uses that row, even if it
            // is a business-view row. For example, a type with only its root row grants the root's
            // scope. A type with several rows, such as a root plus a selected node, uses the first
            // non-business-view row. If every row of that type is a business view, no right is
            // added for it.
            foreach (var groupItem in participatingGroups.GroupBy(groupExItem => groupExItem.GroupTypeID))
            {
                GroupEx selectedItem = null;
                if (groupItem.Count() == 1)
                {
                    selectedItem = groupItem.FirstOrDefault();
                }
                else
                {
                    selectedItem = groupItem.Where(item => !item.BusinessView).FirstOrDefault();
                }

                if (selectedItem != null)
                {
                    this.AddRightInfo(selectedItem.GroupExID, currentRole.GroupID, rights);
                }
            }
        }

        /// <summary>
        /// Gets the group id by group ex id.
        /// </summary>
        /// <param name="groupExId">The group ex id.</param>
        /// <returns>GroupId value.</returns>
        private int GetGroupIdByGroupExId(string groupExId)
        {
            if (!String.IsNullOrEmpty(groupExId))
            {
                GroupEx groupItem = this.DatabaseLayer.GroupEx.GetByID(groupExId);
                if (groupItem != null)
                {
                    return groupItem.GroupID;
                }
            }

            // An unresolvable or empty ID yields 0, and that 0 is still added to the ID list
            // passed to the procedure.
            return 0;
        }

        /// <summary>
        /// Adds the right information.
        /// </summary>
        /// <param name="groupExId">The GroupEX Id to be passed.</param>
        /// <param name="currentRoleId"> The currently created role Id.</param>
        /// <param name="rights">The right info passed out.</param>
        private void AddRightInfo(string groupExId, int currentRoleId, RightInfoCollection rights)
        {
            if (String.IsNullOrEmpty(groupExId))
            {
                return;
            }

            GroupEx ownerShipGroupExItem = this.DatabaseLayer.GroupEx.GetByID(groupExId);
            if (ownerShipGroupExItem != null)
            {
                RightInfo rightInfo = new RightInfo(currentRoleId, "CMEnterprise", "read", false, ownerShipGroupExItem.GroupID);
                rights.Add(rightInfo);
            }

            return;
        }

        /// <summary>
        /// Updates the existing role in the database.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="model">The role edit view model.</param>
        protected override void UpdateCore(int key, RoleEditModel model)
        {
            // Use a transaction to ensure that all the update operations are completed or none of them will be performed.
            DatabaseLayer.BeginTransaction();

            try
            {
                // Get the Persistance instanace for group.
                GroupPersistence groupPersistence = new GroupPersistence(DatabaseLayer);
                // The key parameter is not used. The role is looked up by model.RoleID.
                RoleI18N existingRole = DatabaseLayer.RoleI18N.GetByGroupID(model.RoleID);
                GroupExtended existingGroupRole = groupPersistence.GetByGroupID(model.RoleID);
                Ensure.ArgumentNotNull("existingRole", existingGroupRole);

                // Built-in roles keep their name and description, but their rights are still
                // saved.
                if (!existingRole.IsBuiltIn)
                {
                    // The name is compared case-insensitively against the group's Path. A change
                    // that only alters letter case therefore does not trigger a rename.
                    if (model.RoleName.ToLowerInvariant() != existingGroupRole.Path.ToLowerInvariant())
                    {
                        groupPersistence.Rename(existingGroupRole.GroupID, model.RoleName);
                    }
                    SaveDescription(model);
                }

                // Save Right Information for the existing role.
                this.SaveRightInformation(model, existingGroupRole);

                // Commit Transaction as we have suceeded in the operations
                DatabaseLayer.CommitTransaction();
            }
            catch
            {
                // Rollback Transaction as we have encountered a failure.
                this.DatabaseLayer.RollbackTransaction();
                throw;
            }
        }

        /// <summary>
        /// Deleting roles is not supported.
        /// </summary>
        /// <param name="key">The key.</param>
        protected override void DeleteCore(int key)
        {
            // Roles cannot be deleted through this strategy, and every call throws.
            throw new System.NotSupportedException();
        }
    }
}
