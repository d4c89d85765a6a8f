/*
 * Declares user management: searches, edit models for one, many or no user, saving and deleting,
 * and history. It also returns related computers, assets, licenses and contracts, and supports
 * handover of a user's responsibilities to another user. The related-data lookups take a nullable
 * userId, while the handover methods take a plain int.
 */
using Welrotec.Web.Core.Models;
using Welrotec.Web.Data.ViewModels;
using Welrotec.Web.Data.ViewModels.Users;
using System.Collections.Generic;
using System.Web;

namespace Welrotec.Web.Logic.Services.Users
{
    public interface IUsersService : ILogicService
    {
        IEnumerable<UserSearchModel> SearchForUsers(string searchText, bool getUnassignedUsersOnly = false);

        UserEditModel GetUserForEdit(int userId);

        UserEditModel GetUsersForEdit(int[] userIds);

        UserEditModel GetEmptyUserForEdit();

        /// <summary>
        /// Returns an int, unlike DeleteVendors and the other void deletes in these contracts.
        /// </summary>
        int DeleteUsers(IEnumerable<int> userIds);

        IEnumerable<UserHistoryListModel> GetUserHistory(int? userId);

        void SaveUser(UserEditModel userObject);

        IEnumerable<DomainSearchModel> SearchForDomain(string searchText);

        IEnumerable<UserComputersModel> GetComputers(int? userId);

        IEnumerable<UserAssetsModel> GetUserAsset(int? userId);

        /// <summary>
        /// Besides the user ID, takes a ListChanges keyed by string that carries license
        /// consumption models, unlike the vendor lookups, which use ListChanges&lt;int&gt;.
        /// </summary>
        IEnumerable<UserRelatedLicensesModel> GetUserRelatedSoftwareLicense(int? userId, ListChanges<string, UserLicensesConsumptionModel> changes);

        IEnumerable<UserResponsiblityLicensesModel> GetUserResponsibilityLicense(int? userId);

        IEnumerable<UserContractsModel> GetUserContracts(int? userId);

        IEnumerable<UserSearchModel> SearchForRequestor(string searchText);

        IEnumerable<UsersModel> GetUsers();

        IEnumerable<UserHandoverTreeListModel> GetUserHandoverTree(int userId);

        void SaveUserHandover(UserHandoverEditModel userHandover);

        IEnumerable<UserSearchModel> SearchUserToHandover(string searchText, int userId);

        string GetUserNameById(int userId);

        UserHandoverEditModel GetHandoverInfo(int userId);

        /// <summary>
        /// Takes an array of user IDs and returns one bool for the whole set, not a result per
        /// user.
        /// </summary>
        bool HasResponsibilitiesAndResources(int[] userIds);
    }
}
