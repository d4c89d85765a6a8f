using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.Linq;
using GalveTix.Compliance.Database.API;
using GalveTix.Compliance.Logic.Core.API;
using GalveTix.Compliance.Logic.Core.Impl;
using Welrotec.Web.Core;
using Welrotec.Web.Core.Persistence;
using Welrotec.Web.Data.ViewModels.OracleInstance;
using Welrotec.Web.Core.Models;
using Welrotec.Web.Data.ViewModels;
using GalveTix.Database.API;

namespace Welrotec.Web.Logic.Persistence
{
	/// <summary>
	/// Oracle instance persistence strategy 
	/// </summary>
	public class OracleInstanceEditPersistenceStrategy : DynamicPersistenceStrategy<OracleInstanceEditModel>
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="OracleInstanceEditPersistenceStrategy"/> class.
		/// </summary>
		/// <param name="databaseLayer">The database layer.</param>
		public OracleInstanceEditPersistenceStrategy(IComplianceDatabaseLayer databaseLayer) : base(databaseLayer) { }

		/// <summary>
		/// Loads an Oracle Instance by the database key id.
		/// </summary>
		/// <param name="key">Database key of the instance to load.</param>
		/// <returns></returns>
		protected override OracleInstanceEditModel LoadCore(int key)
		{
			// The row is read first only for its InstanceTypeID, which GetPropertyAdapter needs.
			// Ensure.NotNull stops a missing key before any adapter is built.
			var instance = DatabaseLayer.Instance.GetByID(key);
			Ensure.NotNull("instance", instance);

			var instancePersistence = new InstancePersistence(DatabaseLayer);
			var adapter = instancePersistence.GetPropertyAdapter(new[] { key }, instance.InstanceTypeID);

			var result = new OracleInstanceEditModel();
			MapToModel(result, adapter);
			return result;
		}

		private void MapToModel(OracleInstanceEditModel model, InstancePropertyAdapter propertyAdapter)
		{
			model.Id = propertyAdapter.InstanceID;
			model.Name = propertyAdapter.InstanceName;
			model.Computer = propertyAdapter.ComputerName;
			model.Application = propertyAdapter.AppName;
			// With no instance application, ApplicationId becomes 0 rather than null.
			model.ApplicationId = (propertyAdapter.InstanceApplication != null) ? propertyAdapter.InstanceApplication.SoftwareTitleID : 0;
			model.BusinessApplication = propertyAdapter.BusinessAppName;
			model.LastInventoryDate = propertyAdapter.InventoryDate;
			model.InstallationPath = propertyAdapter.InstallationPath;
			model.Environment = new StringWithKey<int>(propertyAdapter.EnvironmentID, propertyAdapter.EnvironmentCollection);
			model.Role = new StringWithKey<int>(propertyAdapter.RoleID, propertyAdapter.RoleCollection);
			model.Licensable = propertyAdapter.IsLicensable;
			// A null parent column maps to 0, so 0 in the model means "no parent instance".
			model.ParentInstanceId = propertyAdapter.Instance.IsParentInstanceIDNull ? 0 : propertyAdapter.Instance.ParentInstanceID;

			int? enterpriseManagerInstanceId = propertyAdapter.EnterpriseManagerInstanceID;
			
			// Host ID and host name stay unset when there is no enterprise manager instance id, or
			// when the agent row or its computer row is not found.
			if (enterpriseManagerInstanceId.HasValue)
			{
				// Retrieve agent info
				var agent = DatabaseLayer.Instance.GetByID(enterpriseManagerInstanceId.Value);
				if (agent != null)
				{
					// The host ID is set before the computer lookup because that lookup reads the
					// same model value.
					model.EnterpriseManagerHostID = agent.ComplianceComputerID;
					var computer = DatabaseLayer.ComplianceComputer.GetByID(model.EnterpriseManagerHostID.Value);
					if (computer != null)
					{
						model.EnterpriseManagerHostName = computer.ComputerName;
					}
				}
			}
		}

		/// <summary>
		/// Updates the database record of an oracle instance.
		/// </summary>
		/// <param name="key"></param>
		/// <param name="model"></param>
		protected override void UpdateCore(int key, OracleInstanceEditModel model)
		{
			var instance = DatabaseLayer.Instance.GetByID(key);
			Ensure.NotNull("instance", instance);

			var instancePersistence = new InstancePersistence(DatabaseLayer);
			var propertyAdapter = instancePersistence.GetPropertyAdapter(new[] { key }, instance.InstanceTypeID);
				
			// Persist current instance to make merge possible.
			var originalModel = new OracleInstanceEditModel();
			// The stored state is mapped to a separate model before editing so the merge has the
			// original values to compare against.
			MapToModel(originalModel, propertyAdapter);
			using (Session.DoTransaction()) 
			{
				List<ConcurrencyConflict> conflicts = null;
				// The adapter is only written and committed when the merge succeeds. On conflicts
				// the exception leaves the using block before ExplicitCommitTransaction is
				// reached.
				if (Concurrency.TryMerge(model, model, originalModel, out conflicts))
				{
					MapToAdapter(propertyAdapter, model);

					instancePersistence.Save(ref propertyAdapter);
					Session.ExplicitCommitTransaction();
				}
				else
				{
					throw new NotSupportedException("Handling of concurrency conflicts is not supported.");
				}
			}
		}

		/// <summary>
		/// Maps the instance property adapter with the specified model.
		/// </summary>
		/// <param name="propertyAdapter">The instance property adapter.</param>
		/// <param name="model">The model to assemble the data from.</param>
		private void MapToAdapter(InstancePropertyAdapter propertyAdapter, OracleInstanceEditModel model)
		{	
			// General fields are always copied. The option and user steps each return early when
			// their edit collection has no changes, which leaves the adapter's loaded list
			// untouched.
			FillAdapterGeneralInformation(propertyAdapter, model);
			FillAdapterChildInstanceInformation(propertyAdapter, model);
			FillAdapterOracleUserInformation(propertyAdapter, model);
		}

		/// <summary>
		/// Fills the dependent oracle user information into the adapter.
		/// </summary>
		/// <param name="propertyAdapter">The instance property adapter.</param>
		/// <param name="model">The oracle instance model.</param>
		private void FillAdapterOracleUserInformation(InstancePropertyAdapter propertyAdapter, OracleInstanceEditModel model)
		{
			// With changes, UserList is replaced wholesale by a collection holding only the added,
			// changed and deleted entries built below.
			if (!model.OracleUsers.HasChanges())
			{
				return;
			}

			var instanceUserList = propertyAdapter.UserList;
			var userInfoCollection = new InstanceUserInfoCollection();

			foreach (var addedUser in model.OracleUsers.Added)
			{
				LicenseUser licenseUser = null;
				// Only a positive UserId is looked up. When the license user exists, its
				// description replaces the name typed in the model.
				if (addedUser.UserId > 0)
				{
					licenseUser = DatabaseLayer.LicenseUser.GetByID(addedUser.UserId);
					if (licenseUser != null)
					{
						addedUser.Name = licenseUser.Description;
					}
				}

				// An empty name keeps the case-insensitive comparison below from calling ToLower
				// on null.
				if (addedUser.Name == null)
				{
					addedUser.Name = String.Empty;
				}

				var existingUser = instanceUserList.Where(user => user.Description.ToLower() == addedUser.Name.ToLower()).FirstOrDefault();
				// An added user is skipped only when a user with the same name, ignoring case,
				// already exists with a nonzero license user id.
				if (existingUser == null || !IsValidId(existingUser.LicenseUserID))
				{
					userInfoCollection.Add(FillInstanceUserInfo(addedUser, model.Id, licenseUser, DatabaseObject.ModifyStates.New));
				}
			}

			foreach (var updatedUser in model.OracleUsers.Updated)
			{
				// Updates and removals match on license user id. They are dropped when no user
				// with that id exists on the instance, or when its id is null or 0.
				var existingUser = instanceUserList.Where(user => user.LicenseUserID == updatedUser.UserId).FirstOrDefault();
				if (existingUser != null && IsValidId(existingUser.LicenseUserID))
				{
					userInfoCollection.Add(FillInstanceUserInfo(updatedUser, model.Id, null, DatabaseObject.ModifyStates.Changed));
				}
			}

			foreach (var removedUser in model.OracleUsers.Removed)
			{
				var existingUsers = instanceUserList.Where(user => user.LicenseUserID == removedUser.UserId).FirstOrDefault();
				if (existingUsers != null && IsValidId(existingUsers.LicenseUserID))
				{
					userInfoCollection.Add(FillInstanceUserInfo(removedUser, model.Id, null, DatabaseObject.ModifyStates.Deleted));
				}
			}


			propertyAdapter.UserList = userInfoCollection;
		}

		/// <summary>
		/// Fills the instance user info with the passed data.
		/// </summary>
		/// <param name="oracleUsersEditModel">The actually updated oracle user.</param>
		/// <param name="instanceId">The instance id.</param>
		/// <param name="licenseUser">In method the license user.</param>
		/// <param name="modifyState">State of the modify.</param>
		/// <returns>A new instance user info.</returns>
		private InstanceUserInfo FillInstanceUserInfo(OracleUsersEditModel oracleUsersEditModel, int instanceId, LicenseUser licenseUser, DatabaseObject.ModifyStates modifyState)
		{
			// Ids of 0 or below are stored as 0. The login is only filled when a license user is
			// passed, which happens only for additions. Deleted entries carry an empty
			// description.
			return new InstanceUserInfo
								 {
									 LicenseUserID = oracleUsersEditModel.UserId <= 0 ? 0 : oracleUsersEditModel.UserId,
										InstanceID = instanceId,
										LicenseUserLogin = licenseUser == null ? string.Empty : licenseUser.LicenseUserLogin,
										Description = modifyState == DatabaseObject.ModifyStates.Deleted ? string.Empty : oracleUsersEditModel.Name,
										Quantity = oracleUsersEditModel.Quantity,
										ModifyState = modifyState
								 };
		}

		/// <summary>
		/// Determines the identifier is valid.
		/// </summary>
		/// <param name="id">The identifier.</param>
		/// <returns>Determination if the id is valid.</returns>
		private static bool IsValidId(int? id)
		{
			// Null and 0 are invalid; every other value, including negatives, counts as valid.
			return id.HasValue && id.GetValueOrDefault() != 0 && id.GetValueOrDefault() != 0;
		}

		/// <summary>
		/// Fills the adapter dependent child instance information.
		/// </summary>
		/// <param name="propertyAdapter">The instance property adapter.</param>
		/// <param name="model">The oracle instance model.</param>
		private void FillAdapterChildInstanceInformation(InstancePropertyAdapter propertyAdapter, OracleInstanceEditModel model)
		{
			// Only updated options are applied. The component list is replaced by just those
			// changed entries, so options without a matching existing title are dropped.
			if (!model.Options.HasChanges())
			{
				return;
			}

			var instanceComponentList = propertyAdapter.ComponentList;
			var newInstanceComponents = new InstanceComponentsInfoCollection();

			foreach (var updatedOption in model.Options.Updated)
			{
				var existingOption = instanceComponentList.Where(option => option.SoftwareTitleID == updatedOption.SoftwareTitleId).FirstOrDefault();
				if (existingOption != null && IsValidId(existingOption.SoftwareTitleID))
				{
					newInstanceComponents.Add(FillInstanceComponentsInfo(updatedOption, existingOption, model.Id, DatabaseObject.ModifyStates.Changed));
				}
			} 

			propertyAdapter.ComponentList = newInstanceComponents;
		}

		/// <summary>
		/// Fills the instance components info properties.
		/// </summary>
		/// <param name="oracleOptionsEditModel">The oracle instance options edit model.</param>
		/// <param name="existingOption">Needed to set public properties.</param>
		/// <param name="instanceId">The instance id.</param>
		/// <param name="modifyStates">State of the modify.</param>
		/// <returns>Returns a InstanceComponentsInfo.</returns>
		private InstanceComponentsInfo FillInstanceComponentsInfo(OracleInstanceOptionsEditModel oracleOptionsEditModel, InstanceComponentsInfo existingOption, int instanceId, DatabaseObject.ModifyStates modifyStates)
		{

			var newComponent = new InstanceComponentsInfo
			{
				InstanceID = instanceId,
				SoftwareTitleID = oracleOptionsEditModel.SoftwareTitleId,
				ModifyState = modifyStates,
			};
			
			// Usage null means "use inventory": UsageSource is marked null, isUsed is taken from
			// UsedInInventory, and the override is cleared. Usage 0 or 1 is an explicit override.
			// For example, 1 gives UsageSource "1", isUsed "1", UsedOverride 1. Any other value,
			// e.g. 2, keeps UsageSource "2" but still takes isUsed from inventory with no
			// override.
			int usage = oracleOptionsEditModel.Usage ?? 0;

			bool isNull = !oracleOptionsEditModel.Usage.HasValue;
			if (!isNull)
			{
				if (usage == 1 || usage == 0)
				{
					newComponent.UsageSource = usage.ToString();
					newComponent.isUsed = usage.ToString();
					newComponent.IsUsedOverrideNull = false;
					newComponent.UsedOverride = usage;
					return newComponent;
				}
			}

			//use inventory
			if (isNull)
			{
				newComponent.IsUsageSourceNull = isNull;
			}
			else
			{
				newComponent.UsageSource = usage.ToString();
			}
			newComponent.isUsed = existingOption.UsedInInventory.ToString();
			newComponent.IsUsedOverrideNull = true;

			return newComponent;
		}

		/// <summary>
		/// Fills the adapter dependent general information.
		/// </summary>
		/// <param name="propertyAdapter">The instance property adapter.</param>
		/// <param name="model">The oracle instance model.</param>
		private void FillAdapterGeneralInformation(InstancePropertyAdapter propertyAdapter, OracleInstanceEditModel model)
		{
			propertyAdapter.InstanceName = model.Name;
			propertyAdapter.BusinessAppName = model.BusinessApplication;
			// Only the role id is sent; the display text is not copied.
			propertyAdapter.Role = new NameIDInfoI18N { ID = model.Role.Key };

			// For instance types 4 and 5 the model's installation path and environment are
			// ignored. For type 5 the model's licensable flag is ignored too.
			if (propertyAdapter.InstanceTypeID != 4 && propertyAdapter.InstanceTypeID != 5)
			{
				propertyAdapter.InstallationPath = model.InstallationPath;
				propertyAdapter.Environment = new NameIDInfoI18N { ID = model.Environment.Key };
			}

			if (propertyAdapter.InstanceTypeID != 5)
			{
				propertyAdapter.IsLicensable = model.Licensable;
			}
		}
    }
}
