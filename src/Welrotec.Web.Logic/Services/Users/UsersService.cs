using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using Autofac;
using DevExpress.Xpo;
using DevExpress.Xpo.DB;
using Welrotec.Common.Logging;
using Welrotec.Web.Core;
using Welrotec.Web.Core.Models;
using Welrotec.Web.Core.Persistence;
using Welrotec.Web.Data.ViewModels;
using Welrotec.Web.Data.ViewModels.Users;
using Welrotec.Web.Logic.Persistence;
using Welrotec.Web.Logic.Services.EnterpriseGroups;
using Welrotec.Web.Logic.Services.SystemSettings;
using GalveTix.Compliance.Data.API;
using GalveTix.Compliance.Database.API;
using GalveTix.Database.Xpo;
using Newtonsoft.Json.Linq;

namespace Welrotec.Web.Logic.Services.Users
{
    /// <summary>
    /// Edit, save and delete go through the persistence strategy. Most list methods return deferred
    /// queries that run only when enumerated.
    /// </summary>
    public class UsersService : LogicServiceBase<IUsersService>, IUsersService
    {
        #region IUsersService Members

        /// <summary>
        /// Initializes a new instance of the <see cref="UsersService"/> class.
        /// </summary>
        /// <param name="databaseLayer"></param>
        /// <param name="enterpriseGroups"></param>
        /// <param name="persistence"></param>
        /// <param name="systemSettings"></param>
        /// <param name="staticLookup"></param>
        public UsersService(IComplianceDatabaseLayer databaseLayer,
            IEnterpriseGroupsService enterpriseGroups, 
            UserPersistenceStrategy persistence, 
            ISystemSettingsService systemSettings, 
            IStaticValueRangeLookupStrategy staticLookup) : base(databaseLayer)
        {
            Ensure.ArgumentNotNull("enterpriseGroups", enterpriseGroups);
            Ensure.ArgumentNotNull("persistence", persistence);
            Ensure.ArgumentNotNull("system settings", systemSettings);
            Ensure.ArgumentNotNull("staticLookup", staticLookup);

            m_enterpriseGroups = enterpriseGroups;
            m_persistence = persistence;
            m_systemSettings = systemSettings;
            m_StaticLookup = staticLookup;
        }

        /// <summary>
        /// Searches for users by a filter search term.
        /// </summary>
        /// <param name="searchText"></param>
        /// <param name="getUnassignedUsersOnly">only display users which do not belongs to any enterprise group</param>
        /// <returns>A list of user models which match the constraint.</returns>
        /// <see cref="UserSearchModel"></see>
        public IEnumerable<UserSearchModel> SearchForUsers(string searchText, bool getUnassignedUsersOnly = false)
        {
            if (!string.IsNullOrEmpty(searchText))
            {
                var splitUsername = searchText.Split('\\');
                if (splitUsername.Length == 2)
                {
                    searchText = splitUsername[1];
                }

                searchText = searchText.Trim();
            }

            // Deprecated and decommissioned users, and users not flagged IsIncluded, never appear
            // in search results.
            var statusIDsToIgnore = new[] { (int)ComplianceUserStatus.DEPRECATED, (int)ComplianceUserStatus.DECOMMISSIONED };
            var statusesToIgnore = m_StaticLookup.Lookup(typeof(ComplianceUserStatus)).Where(e => statusIDsToIgnore.Contains((int)e.Key)).Select(e => e.Value);

            var users = Session.Query<UserSearchModel>().Where(u => u.IsIncluded && !statusIDsToIgnore.Contains(u.UserStatus));

            if (getUnassignedUsersOnly)
            {
                // Keeps only users with a domain. The anti-join on "DOMAIN\SAMAccountName" against
                // AccountListModel logins then leaves users with no matching account. Example:
                // DomainFlatName "CORP" and SAMAccountName "jdoe" match the login "CORP\jdoe".
                users = users.Where(user => user.DomainFlatName != null && user.DomainFlatName != "");

                users = users.GroupJoin(Session.Query<AccountListModel>(), user => user.DomainFlatName + '\\' + user.SAMAccountName, acc => acc.Login, (user, grp) => new { user, grp }
                                ).Where(h => !h.grp.Any()).Select(h => h.user);
            }
            // searchText is applied by SearchQueryable. SearchUserToHandover relies on this result
            // being an IQueryable.
            var queryableModel = new SearchQueryable<UserSearchModel>(users, searchText);

            return queryableModel;
        }

        /// <summary>
        /// Gets a user for edit.
        /// </summary>
        /// <param name="userId"></param>
        /// <returns></returns>
        /// <see cref="GetUsersForEdit"></see>
        public UserEditModel GetUserForEdit(int userId)
        {
            return m_persistence.Load(userId);
        }

        /// <summary>
        /// Gets the users for edit.
        /// </summary>
        /// <param name="userIds">The user ids.</param>
        /// <returns></returns>
        /// <see cref="GetUsersForEdit"></see>
        public UserEditModel GetUsersForEdit(int[] userIds)
        {
            return m_persistence.LoadMultiple(userIds);
        }

        public UserEditModel GetEmptyUserForEdit()
        {
            return m_persistence.LoadEmpty();
        }

        public int DeleteUsers(IEnumerable<int> userIds)
        {
            int deleteCount;

            using (Session.DoTransaction())
            {
                // Ids the current user may not delete are dropped silently here. The returned
                // count covers only the permitted ids.
                var deletableUserIds = Session.GetKeysByCurrentUser<ComplianceUser>(userIds, "delete");
                foreach (var userId in deletableUserIds)
                {
                    m_persistence.Delete(userId);
                }

                // Reached only when every Delete call returned. A throw leaves the using block
                // without this commit.
                Session.ExplicitCommitTransaction();
                deleteCount = deletableUserIds.Count;
            }

            return deleteCount;
        }

        /// <summary>
        /// Gets the user history.
        /// </summary>
        /// <param name="userId">The user id.</param>
        /// <returns>a user history model</returns>
        public IEnumerable<UserHistoryListModel> GetUserHistory(int? userId)
        {
            return Session.GetHistoryModel<UserHistoryListModel>(c => c.ComplianceUserID == userId);
        }

        /// <summary>
        /// Save a user.
        /// </summary>
        /// <param name="userObject"></param>
        public void SaveUser(UserEditModel userObject)
        {
            m_persistence.Save(userObject);
        }

        /// <summary>
        /// Searches for a domain.
        /// </summary>
        /// <param name="searchText">The search text.</param>
        /// <returns>an IEnumerable of domain search model</returns>
        public IEnumerable<DomainSearchModel> SearchForDomain(string searchText)
        {
            if (string.IsNullOrEmpty(searchText))
            {
                return Session.Query<DomainSearchModel>();
            }

            return new SearchQueryable<DomainSearchModel>(
                Session.Query<DomainSearchModel>(), searchText);
        }

        /// <summary>
        /// Gets the computer of an user.
        /// </summary>
        /// <param name="userId">The user id.</param>
        /// <returns>an IEnumerable of user computers model</returns>
        public IEnumerable<UserComputersModel> GetComputers(int? userId)
        {
            var computers = Session.Query<UserComputersModel>().Where(u => u.ComplianceUserID == userId);

            return computers;
        }

        /// <summary>
        /// Gets the user assets.
        /// </summary>
        /// <param name="userId">The user id.</param>
        /// <returns>an IEnumerable of user assets model</returns>
        public IEnumerable<UserAssetsModel> GetUserAsset(int? userId)
        {
            var assets = Session.Query<UserAssetsModel>().Where(u => u.ComplianceUserID == userId);

            return assets;
        }

        /// <summary>
        /// Gets the user license.
        /// </summary>
        /// <param name="userId">The user id.</param>
        /// <returns>an IEnumerable of user license model</returns>
        public IEnumerable<UserRelatedLicensesModel> GetUserRelatedSoftwareLicense(int? userId, ListChanges<string, UserLicensesConsumptionModel> changes)
        {
            // Must run before the query below, which reads from the table function bound to
            // changes and userId.
            Session.SetChangesTableFunction("dbo.Grid_LicenseListModelByUserID({0},@Changes)", changes, userId);

            return Session.Query<UserRelatedLicensesModel>();
        }

        /// <summary>
        /// Gets the user license responsibilty.
        /// </summary>
        /// <param name="userId">The user id.</param>
        /// <returns>an IEnumerable of user responsibility licenses model</returns>
        public IEnumerable<UserResponsiblityLicensesModel> GetUserResponsibilityLicense(int? userId)
        {
            var licenseResponsibilities = Session.Query<UserResponsiblityLicensesModel>().Where(u => u.ComplianceUserID == userId);

            return licenseResponsibilities;
        }

        /// <summary>
        /// Gets the user contracts.
        /// </summary>
        /// <param name="userId">The user id.</param>
        /// <returns>an IEnumerable of user contracts model</returns>
        public IEnumerable<UserContractsModel> GetUserContracts(int? userId)
        {
            var contracts = Session.Query<UserContractsModel>().Where(u => u.ComplianceUserID == userId);

            return contracts;
        }

        /// <summary>
        /// This method searches for user by the search text.
        /// </summary>
        /// <param name="searchText">The search text.</param>
        /// <returns>An IEnumerable collection of requestors.</returns>
        public IEnumerable<UserSearchModel> SearchForRequestor(string searchText)
        {
            // Requestor search is the plain user search, without the unassigned-only filter.
            return SearchForUsers(searchText);
        }

        /// <summary>
        /// This method gets a list of users.
        /// </summary>
        /// <returns>An IEnumerable collection of users.</returns>
        public IEnumerable<UsersModel> GetUsers()
        {
            return Session.QueryCustom<UsersModel>(() => CustomPropertyHelper.GetAllCustomPropertiesInfoForObject(ComplianceObjectType.User));
        }
        public IEnumerable<UserHandoverTreeListModel> GetUserHandoverTree(int userId)
        {
            var wrapper = new GridQueryable<UserHandoverTreeListModel>(
                Session.Query<UserHandoverTreeListModel>(),
                (w, q) =>
                {
                    // Runs each time the wrapper builds its query, so the table override always
                    // uses the current IsTree and expanded ids. A null ExpandedIds list is sent as
                    // empty.
                    var expandedIds = (w.ExpandedIds ?? new List<string>()).Cast<string>();
                    var expandedIdsXml = Welrotec.Web.Core.Conversion.ToXml(expandedIds);
                    Session.OverrideTableName<UserHandoverTreeListModel>("dbo.TreeGrid_UserHandover({0}, {1}, {2})", w.IsTree, userId, new XpoXmlValue(expandedIdsXml));
                    return q;
                });

            return wrapper;
        }

        public void SaveUserHandover(UserHandoverEditModel model)
        {
            // A zero user id or an empty selection returns without a permission check or any
            // change.
            if (model.UserId == 0
                || string.IsNullOrEmpty(model.SelectedKeys))
            {
                return;
            }

            // The handover runs only if the current user may modify the source user. Otherwise
            // HandoverAction is cleared on the model the caller passed in.
            var userIds = GetModifiableUsers(new[] { model.UserId });
            if (userIds.Any())
            {
                var fromUser = model.UserId;
                int? toUser = null;
                // toUser stays null for any action other than Transfer.
                if (model.HandoverAction == (int)UserHandoverModel.Action.Transfer
                    && model.HandoverAction.HasValue)
                {
                    toUser = model.TransferredUserId;
                }
                // The procedure receives the keys space-separated, e.g. "12,15" becomes "12 15".
                var resourcesAndResponsilbities = model.SelectedKeys.Replace(',', ' ');

                using (Session.DoTransaction())
                {
                    Session.ExecuteProcedure("dbo.HandoverResourceAndResponsibilities", fromUser, resourcesAndResponsilbities, toUser);
                    Session.ExplicitCommitTransaction();
                }
            }
            else
            {
                model.HandoverAction = null;
            }
        }

        public IEnumerable<UserSearchModel> SearchUserToHandover(string searchText, int userId)
        {
            // The cast depends on SearchForUsers returning an IQueryable, so the extra filter is
            // added to the query.
            var modifiableUsers = (IQueryable<UserSearchModel>)SearchForUsers(searchText);
            return modifiableUsers.Where(m => m.ComplianceUserID != userId);
        }

        public string GetUserNameById(int userId)
        {
            // Returns null when no user has this id.
            return Session.Query<UserInfo>().Where(u => u.ComplianceUserID == userId)
                .Select(u => u.UserName).FirstOrDefault();
        }

        /// <summary>
        /// Gets the information of the user handover.
        /// </summary>
        /// <param name="userId">the user id.</param>
        /// <returns>a handover edit model of the user</returns>
        public UserHandoverEditModel GetHandoverInfo(int userId)
        {
            var model = new UserHandoverEditModel
            {
                HasResposibilities = HasResponsibilitiesAndResources(new[] { userId }),
                UserId = userId,
                UserName = GetUserNameById(userId),
            };

            return model;
        }

        /// <summary>
        /// This method checks whether the selected users have responsibilities and resources.
        /// </summary>
        public bool HasResponsibilitiesAndResources(int[] userIds)
        {
            return m_persistence.HasResponsibilitiesAndResources(userIds);
        }

        #endregion

        private int[] GetModifiableUsers(IEnumerable<int> userIds)
        {
            return Session.GetKeysByCurrentUser<ComplianceUser>(userIds, "modify").ToArray();
        }

        #region Declarations

        private IEnterpriseGroupsService m_enterpriseGroups;
        private UserPersistenceStrategy m_persistence;
        private ISystemSettingsService m_systemSettings;
        private IStaticValueRangeLookupStrategy m_StaticLookup;

        #endregion
    }
}
