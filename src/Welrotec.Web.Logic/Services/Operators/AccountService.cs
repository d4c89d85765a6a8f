/*
 * Manages operator accounts for the current tenant. It keeps an external account ID as a tenant
 * setting and pulls that account's members through the import service. For each member it creates
 * or re-enables the operator, links it to the tenant and assigns roles. It also lists, loads and
 * saves accounts and switches them on or off through the database layer. SyncFnoodAccount does
 * nothing until an account ID has been stored through SetFnoodAccountID or InitFnoodAccount. Save
 * and ChangeStatus write inside a transaction and then trigger a data warehouse rights sync, and
 * several methods find the acting operator from the current HTTP request's user name.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Autofac;
using Welrotec.Common.Logging;
using Welrotec.Web.Core;
using Welrotec.Web.Data.ViewModels;
using Welrotec.Web.Logic.Persistence;
using Welrotec.Web.Logic.Services.Roles;
using Welrotec.Web.Logic.Services.Security;
using Welrotec.Web.Logic.Services.SystemSettings;
using GalveTix.Compliance;
using GalveTix.Compliance.Database.API;
using GalveTix.Compliance.Logic.Core.API;
using GalveTix.Compliance.Logic.Core.Impl;
using GalveTix.Compliance.Security.Sso;
using GalveTix.Database;
using GalveTix.Database.API;
using GalveTix.Database.Xpo;
using System.Web;

namespace Welrotec.Web.Logic.Services.Operators
{
	/// <summary>
	/// Session, DatabaseLayer, CurrentTenantID, CurrentTenantUID and the tenant setting helpers
	/// used below are inherited from LogicServiceBase.
	/// </summary>
	public class AccountService : LogicServiceBase<IAccountsService>, IAccountsService
	{
		private static readonly ILogger log = LogManager.GetLogger<SecurityService>();
		
		#region Fields

		IOperatorImportService m_opSyncService;
		Logic.Services.Roles.IRolesService m_roleService;
		Logic.Services.Security.ISecurityService m_securityService;
		Logic.Services.SystemSettings.ISystemSettingsService m_systemSettings;

		#endregion

		#region Constructor
		
		public AccountService( IComplianceDatabaseLayer databaseLayer, IOperatorImportService opSyncService, IRolesService roleService, Logic.Services.Security.ISecurityService securityService, Logic.Services.SystemSettings.ISystemSettingsService systemSettings)
			:base(databaseLayer)
		{
			// Each collaborator is checked here; databaseLayer is passed straight to the base
			// constructor.
			Ensure.ArgumentNotNull("opSyncService", opSyncService);
			Ensure.ArgumentNotNull("roleService", roleService);
			Ensure.ArgumentNotNull("securityService", securityService);
			Ensure.ArgumentNotNull("systemSettings", systemSettings);

			m_opSyncService = opSyncService;
			m_roleService = roleService;
			m_securityService = securityService;
			m_systemSettings = systemSettings;
		}

		#endregion

		#region Implementation of IAccountsService [FNO]

		public string GetFnoodAccountID()
		{
			return GetComplianceTenantSetting(TenantSetting.AccountID);
		}
		
		public void SetFnoodAccountID(string accountID)
		{
			SetComplianceTenantSetting(TenantSetting.AccountID, accountID);
			log.Info("Saved AccountID \"{0}\" for tenant {1}", accountID, CurrentTenantUID);
		}
	
		public string GetFnoodValbevoID()
		{
			return GetComplianceTenantSetting(TenantSetting.FNO_VALBEVO_ID);
		}
		
		public void SetFnoodValbevoID(string accountID)
		{
			SetComplianceTenantSetting(TenantSetting.FNO_VALBEVO_ID, accountID);
			log.Info("Saved ValbevoID {0} for tenant {1}", accountID, CurrentTenantUID);
		}

		/// <summary>
		/// Always returns true. The passed ID is written when none is stored or when it differs,
		/// and a difference is also logged as a warning. For example, stored "A" and passed "B"
		/// warns and then saves "B", while an identical ID writes nothing.
		/// </summary>
		public bool InitFnoodAccount(string accountID, string tenantID)
		{
			var storedAccountID = GetFnoodAccountID();
	
			if (String.IsNullOrEmpty(storedAccountID))
			{
				SetFnoodAccountID(accountID);
			}
			else if (accountID != storedAccountID)
			{
				log.Warn("Account ID \"{0}\" for tenant {1} has changed: was \"{2}\"", accountID, tenantID, storedAccountID);
				SetFnoodAccountID(accountID);
			}
	
			return true;
		}
		
		public void SyncFnoodAccount()
		{
			var accountID = GetFnoodAccountID();
	
			// With no stored account ID, nothing is synced and only an info line is logged; a null
			// member list from the import service likewise ends the sync silently.
			if (!String.IsNullOrEmpty(accountID))
			{
				var members = m_opSyncService.GetAccountMembers(accountID);
				if (members != null)
				{
					var tenantID = CurrentTenantID;
					// Set of operator IDs already linked to this tenant, built once so each member
					// check is an in-memory lookup. It is null without a tenant context but is
					// only read inside the later tenantID.HasValue branch.
					var currentTenant = tenantID.HasValue
						? new HashSet<int>(Session.Query<ComplianceOperatorTenant>()
							.Where(c => c.TenantId == tenantID.Value)
							.Select(c => c.ComplianceOperatorID) )
						: null;
						
					m_securityService.GetAdministratorRole();

					var webRole = m_securityService.GetWebServiceRole();
					
					// Set when an operator is created, linked to the tenant or given a role, so
					// the rights sync at the end runs once and only after real changes;
					// re-enabling an existing operator does not set it.
					var changed = false;
					foreach (var member in members)
					{
						var op = m_securityService.GetOperatorByLogin(member.Username);
						int opID;
						
						if (op == null)
						{
							#region CREATE
							
							// The boolean argument is passed as true for every operator created
							// from an account member; the call returns the new operator ID used
							// for the tenant link and roles below.
							opID = m_securityService.CreateOperator(member, true);
							changed = true;
							
							#endregion
						}
						else
						{
							#region OPERATOR EXISTS

							opID = op.ComplianceOperatorID;
							
							// Disabled operators found in the external account are switched back
							// on.
							if (!op.IsEnabled)
							{
								op.IsEnabled = true;
								m_securityService.EnableOperator(opID, op.IsEnabled);
							}
							#endregion
						}
						
						if (tenantID.HasValue)
						{
							// A member from another tenant throws and stops the loop, so members
							// already processed keep their changes and the final rights sync does
							// not run.
							if (member.TenantUID != CurrentTenantUID)
							{
								throw new System.Security.SecurityException(String.Format("Account member tenant {0} does not match current tenant context {1}", member.TenantUID, CurrentTenantUID));
							}

							if (!currentTenant.Contains(opID))
							{
								changed = true;
								m_securityService.CreateOperatorTenant(opID, tenantID.Value);
								log.Info("Granted operator {0} ({1}) access to tenant {2} ({3})", member.Username, opID, member.TenantUID, tenantID.Value);
							}
						}
						
						// changed is set only when AssignAdminRole reports true; the same pattern
						// applies to the web service role below.
						if (member.IsAdministrator && m_securityService.AssignAdminRole(opID))
						{
							changed = true;
							log.Info("Operator {0} assigned to administrator role in tenant {1}", member.Username, member.TenantUID);
						}
						
						if (member.ServiceMember)
						{
							if (m_securityService.AssignRole(opID, webRole))
							{
								changed = true;
								log.Info("Operator {0} assigned to web service role in tenant {1}", member.Username, member.TenantUID);
							}
							// The API service account is created or updated for every service
							// member on each sync, whether or not the role assignment changed
							// anything.
							CreateOrUpdateAPIServiceAccount(opID, member.MemberNote);
						}
					}
				
					if (changed) m_securityService.TriggerDataWarehouseRightsSync();
				}
			}
			else
			{
				log.Info("Cannot synchronize accounts for tenant {0}: missing account ID", DatabaseTenantContext.ContextTenantUID);
			}
		}
		
		#region Implementation of IAccountsService shared with IOperatorsService

		/// <summary>
		/// Get the list of accounts corresponding with all parameters
		/// </summary>
		/// <param name="roleID"> The wanted role identifier </param>
		/// <param name="interactive">Is the wanted account interactive  </param>
		/// <returns>Accounts corresponding</returns>
		public IEnumerable<AccountListModel> GetAccounts(int? roleID = null, bool? interactive = null)
		{
			// Filters below are appended to the query, so they are composed before anything is
			// read.
			var accounts = Session.Query<AccountListModel>();

			// In Saas, global operators must be hidden
			if (GalveTix.Compliance.ComplianceIdentity.IsSaasUser)
			{
				accounts = accounts.Where(o => !o.GlobalOperator);
			}
			
			// Only an explicit false filters; null or true returns interactive and non-interactive
			// accounts alike.
			if (interactive != null && interactive == false)
			{
				accounts = accounts.Where(o => o.Interactive == false);
			}

			if (roleID != null && roleID > 0)
			{
				// RoleIDs is matched as text holding bracketed IDs. For example, roleID 5 searches
				// for "[5]", which does not match "[15]". A null, zero or negative roleID applies
				// no role filter.
				accounts = accounts.Where(o => o.RoleIDs.Contains("[" + roleID + "]"));
			}

			return accounts;
		}

		#endregion
		
		#region Implementation of IAccountsService

		public IEnumerable<NewAccountView> GetNewAccounts()
		{
			if (GalveTix.Compliance.ComplianceIdentity.IsSaasUser)
			{
				// For SaaS users a sync failure is logged and swallowed so the list of new
				// accounts is still returned.
				try 
				{
					SyncFnoodAccount();
				}
				catch (Exception ex)
				{
					log.Error(ex, "Failed to synchronize accounts from FNO-OD");
				}
			}

			// Accounts whose RoleIDs is null have no roles and count as new; null text fields
			// become empty strings for the view.
			return GetAccounts()
				.Where(op => op.RoleIDs == null)
				.Select(op => new NewAccountView {
					AccountID = op.AccountID,
					Login = op.Login,
					Name = op.Name ?? String.Empty,
					Status = op.Status ?? String.Empty,
					Enabled = op.Enabled,
					Email = op.Email ?? String.Empty,
					JobTitle = op.JobTitle ?? String.Empty,
					AccessCount = op.AccessCount,
					Interactive = op.Interactive 
				});
		}
		
		/// <summary>
		/// Creates a new account
		/// </summary>
		/// <returns>Account edit model</returns>
		public AccountEditModel Create()
		{
			var editModel = new AccountEditModel();
			return editModel;
		}

		/// <summary>
		/// Retrieves an account
		/// </summary>
		/// <param name="id">ID of account to be read</param>
		/// <returns>Account edit model</returns>
		public AccountEditModel Get(int id)
		{
			var all = Session.Query<AccountListModel>()
				.Where(op => op.AccountID == id);
			AccountEditModel account;
			
			// FirstOrDefault yields null when no account has this ID. AccessLimit comes from the
			// tenant's system settings, not from the account row.
			account = all.Select(op => new AccountEditModel {
				AccountID = op.AccountID,
				Name = op.Name,
				Email = op.Email,
				Enabled = op.Enabled,
				JobTitle = op.JobTitle,
				Roles = setAccountRoles(AccountListModel.GetRoleIdsList(op.RoleIDs)),
				OperatorLogin = op.Login,
				AccessCount = op.AccessCount,
				Interactive = op.Interactive,
				Description = op.Description,
				AccessLimit = m_systemSettings.GetTenantWebServiceAPILimit()
			}).FirstOrDefault();
			
			return account;
		}

		/// <summary>
		/// Loads account rights for the given roles
		/// </summary>
		/// <param name="id">ID of account to be read</param>
		/// <param name="roleIds">roleIds for to given account permission details</param>
		/// <returns>Access rights</returns>
		public IEnumerable<AccessRightView> GetAccountAccessRights(int id, int[] roleIds)
		{
			return LoadAccessRightsForRoles(roleIds);
		}

		/// <summary>
		/// Loads the access rights for a given role
		/// </summary>
		/// <param name="roleIds">Role/s IDs</param>
		/// <returns>List of AccessRights </returns>
		IEnumerable<AccessRightView> LoadAccessRightsForRoles (int[] roleIds)
		{
			// Redirects queries on AccessFeatureView to the table-valued function for the given
			// roles, so it has to run before the Query call below. Duplicate IDs are removed
			// first; for example, {3, 3, 7} is sent as {3, 7}.
			Session.OverrideTableName<AccessFeatureView>("dbo.GetRightsForMultipleRoles({0})", MultiEditHelper.FormatListOfIDs(roleIds.Distinct().ToArray()));
			var featureView = Session.Query<AccessFeatureView>();
			
			return AccessRightUtil.GetFeatureInformationForView(featureView);
				
		}
		
		/// <summary>
		/// Adds the Account Roles model
		/// </summary>
		/// <param name="roleIds">Role/s IDs</param>
		/// <returns>List Of AccountRoles </returns>
		List<AccountRoles> setAccountRoles(List<int> roleIds)
		{
			return roleIds.Select(a => new AccountRoles { RoleID = a }).ToList();
		}
		
		public void Save(AccountEditModel account)
		{
			// All writes below share this transaction, committed once near the end.
			using (var tran = ((IDatabaseTransaction)DatabaseLayer).DoTransaction())
			{
				var multiTenantSystem = m_securityService.IsMultiTenantSystem();
				
				var tables = new OperatorPersistence(DatabaseLayer);
				var operatorAdapter = tables.GetPropertyAdapter(account.AccountID);
				operatorAdapter.EnsureOperatorUniqueness = false;
				
				// A null role list is treated as empty, which marks every current role for removal
				// below.
				if (account.Roles == null)
					account.Roles = new List<AccountRoles>();

				var currentOp = GetCurrentOperator();

				// On a single-tenant system an operator cannot change their own enabled flag here.
				// In multi-tenant mode only new operators get enabled here, and the requested
				// state is applied after saving.
				if (!multiTenantSystem)
				{
					// On-Prem: can't disable yourself
					if(currentOp.ComplianceOperatorID != account.AccountID && operatorAdapter.ComplianceOperator.IsEnabled != account.Enabled)
					{
						operatorAdapter.ComplianceOperator.IsEnabled = account.Enabled;
					}
				}
				else if (operatorAdapter.IsNew)
				{
					// SaaS: always enabled
					operatorAdapter.ComplianceOperator.IsEnabled = true;
				}
				
				if (operatorAdapter.ComplianceOperator.OperatorName != account.Name)
				{
					operatorAdapter.OperatorName = account.Name;
				}
				// An empty email or job title is stored as null rather than as an empty string.
				if (String.IsNullOrEmpty(account.Email))
				{
					operatorAdapter.ComplianceOperator.IsEmailNull = true;
				}
				else
				{
					operatorAdapter.ComplianceOperator.Email = account.Email;
				}
				if (String.IsNullOrEmpty(account.JobTitle))
				{
					operatorAdapter.ComplianceOperator.IsJobTitleNull = true;
				}
				else
				{
					operatorAdapter.ComplianceOperator.JobTitle = account.JobTitle;
				}
				// An empty login leaves the stored login as it is.
				if(!String.IsNullOrEmpty(account.OperatorLogin) && operatorAdapter.OperatorLogin != account.OperatorLogin) 
				{
					operatorAdapter.OperatorLogin = account.OperatorLogin;
				}
				operatorAdapter.ComplianceOperator.Interactive = account.Interactive;
				
				var currentRoles = operatorAdapter.Roles;
				var newRoles = new GroupExtendedCollection();
				var roleIds = new List<int>();

				// newRoles holds only the differences: requested roles not yet held are added with
				// Remove false. Entries with a null or zero RoleID are ignored. For example,
				// current {1, 2} and requested {2, 3} adds 3, removes 1 and leaves 2 out.
				foreach (var rol in account.Roles.Where(rol => rol != null))
				{
					var roleId = rol.RoleID ?? 0;
					if (roleId != 0)
					{
						roleIds.Add(roleId);

						var existingRole = currentRoles.Where(a => a.GroupID == roleId).FirstOrDefault();
						if (existingRole == null)
						{
							newRoles.Add(new GroupExtended
							{
								GroupID = roleId,
								Remove = false
							});
						}
					}
				}

				// Remove any roles which are not in the roles list
				var missingRoles = currentRoles.Where(role => !roleIds.Contains(role.GroupID)).Select(role => new GroupExtended
				{
					GroupID = role.GroupID,
					Remove = true
				}).ToList();
				
				if (missingRoles.Any())
				{
					newRoles.AddRange(missingRoles);
				}

				operatorAdapter.Roles = newRoles;
				
				// A new account becomes a global operator only on a multi-tenant system, when the
				// creator is global and is not a SaaS user.
				if (account.AccountID == 0)
				{
					if (m_securityService.IsMultiTenantSystem() && currentOp.GlobalOperator && !GalveTix.Compliance.ComplianceIdentity.IsSaasUser)
					{
						log.Info("Creating {0} as a global operator", operatorAdapter.OperatorLogin);
						operatorAdapter.ComplianceOperator.GlobalOperator = true;
					}
				}
				
				// Save returns the operator ID, so a new account's ID is known to the procedure
				// and enabled-state update that follow.
				account.AccountID = tables.Save(ref operatorAdapter, account.AccountID);
				
				Session.ExecuteProcedure("dbo.SetOperatorTaskTypeSettingDefaults", account.AccountID);

				// Non-interactive accounts get an API service account carrying the description.
				if (!account.Interactive)
				{
					CreateOrUpdateAPIServiceAccount(operatorAdapter.OperatorID, account.Description);
				}

				if (multiTenantSystem)
				{
					// Bypass standard behavior, to enable disabling yourself
					DatabaseLayer.Procedures.ComplianceOperatorUpdateEnabledStateByOperatorIDs(new int[] { account.AccountID }, account.Enabled);
				}
				
				// The rights sync and cache invalidation run only after the commit.
				tran.Commit();
				m_securityService.TriggerDataWarehouseRightsSync();

				m_securityService.InvalidateRightsCache();
			}
		}

		private void CreateOrUpdateAPIServiceAccount(int ComplianceOperatorID, string description)
		{
			// Records the acting operator's login and the local server time with the service
			// account.
			Session.ExecuteProcedure("CreateOrUpdateAPIServiceAccountByComplianceOperatorID", ComplianceOperatorID, null, description, GetCurrentOperator().OperatorLogin, DateTime.Now);
		}
		
		/// <summary>
		/// Changes the status of an account
		/// </summary>
		/// <param name="ids">Ids of accounts to be affected</param>
		/// <param name="isEnabled">True/false value to use for state</param>
		public void ChangeStatus(int[] ids, bool isEnabled, bool inBatchProcess = false)
		{
			// No checking for duplicates - would be too slow to check over whole site operators list
			var db = DatabaseLayer;
			db.BeginTransaction();
			try
			{
				var currentOperator = GetCurrentOperator();
				// The acting operator's own ID is dropped, so a user cannot change their own
				// status through this method.
				var selectedIDs = ids.Where(id => id != currentOperator.ComplianceOperatorID).ToArray();

				DatabaseLayer.Procedures.ComplianceOperatorUpdateEnabledStateByOperatorIDs(selectedIDs, isEnabled);
				// Batch callers skip the rights sync here.
				if (!inBatchProcess)
				{
					m_securityService.TriggerDataWarehouseRightsSync();
				}
				
				db.CommitTransaction();
			}
			catch
			{
				// Any failure rolls back the status change and rethrows the original exception.
				db.RollbackTransaction();
				throw;
			}
		}
	
		/// <summary>
		/// Gets current operator
		/// </summary>
		/// <returns>Current operator</returns>
		private ComplianceOperator GetCurrentOperator()
		{
			// Looks up the operator whose login equals the authenticated user name of the current
			// HTTP request, so this needs a live request; Ensure.NotNull rejects a missing match.
			var currentOperator = DatabaseLayer.ComplianceOperator.GetByOperatorLogin(HttpContext.Current.User.Identity.Name);
			Ensure.NotNull("currentOperator", currentOperator);
			return currentOperator;
		}

		/// <summary>
		/// Check account login exists
		/// </summary>
		/// <returns>True/false whether login exists</returns>
		public bool AccountLoginExists(string accountLogin, int accountID)
		{
			// An empty or null login is reported as not existing without querying.
			if (String.IsNullOrEmpty(accountLogin))
				return false;

			if (m_securityService.IsMultiTenantSystem())
			{
				var sql = @"
					SELECT dbo.ComplianceOperatorLoginTenantExistenceCheck(@AccountLogin, @AccountID, @TenantID)";
				// CurrentTenantID.Value throws InvalidOperationException when there is no tenant
				// context.
				var result = Session.ExecuteScalar(sql, new[] { "@AccountLogin", "@AccountID", "@TenantID" }, new object[] { accountLogin, accountID, CurrentTenantID.Value });
				
				return Convert.ToBoolean(result);
			}
			else
			{
				// The account being edited is excluded, so saving it with its own login is not a
				// clash; a new account passes ID 0.
				return Session.Query<ComplianceOperator>()
					.Any(o => o.OperatorLogin == accountLogin && accountID != o.ComplianceOperatorID);
			}
		}
		#endregion

		/// <summary>
		/// Check user has rights access
		/// </summary>
		/// <returns>True/false whether user has rights access</returns>
		[Welrotec.Web.Core.Caching.Cache(Welrotec.Web.Core.Caching.CacheScope.Session)]
		public bool HasUserAccessToEnterpriseWide()
		{
			var isUnscopedUser = IsUnscopedUser();
			int instanceSet;
			// A setting that is missing or not a number leaves the value at 0. For example, no
			// COMPLETE_USAGE setting gives instanceSet 0, which grants access by itself. The
			// result is cached per session.
			int.TryParse(this.GetComplianceTenantSetting(TenantSetting.COMPLETE_USAGE), out instanceSet);

			int accessRightSet;
			int.TryParse(this.GetComplianceTenantSetting(TenantSetting.ACCESS_RIGHTS_RESET), out accessRightSet);

			return isUnscopedUser || accessRightSet == 1 || instanceSet == 0;			
		}
	
		/// <summary>
		/// Check if dashboard access rights is set to on for the user
		/// </summary>
		/// <returns>True/false whether dashboard access rights is on</returns>
		[Welrotec.Web.Core.Caching.Cache(Welrotec.Web.Core.Caching.CacheScope.Session)]
		public bool IsUnscopedUser()
		{
			var currentOperator = GetCurrentOperator();

			// Single throws when the operator has no dashboard access row or more than one; the
			// result is cached per session.
			var optAccessRight = DatabaseLayer.Session.Query<ComplianceOperatorDashboardAccess>().Single(x => x.ComplianceOperatorID == currentOperator.ComplianceOperatorID);
			var result = optAccessRight.HasFullAccess;

			return result;
		}
		#endregion
	}
}
