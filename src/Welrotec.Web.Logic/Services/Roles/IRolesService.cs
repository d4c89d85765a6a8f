using System.Collections.Generic;
using Welrotec.Web.Core.Models;
using Welrotec.Web.Data.ViewModels;
using Welrotec.Web.Data.ViewModels.CognosLicense;

namespace Welrotec.Web.Logic.Services.Roles
{
    public interface IRolesService : ILogicService
    {
        IEnumerable<RolesModel> GetAllRoles();

        IEnumerable<RolesListModel> GetAllRolesList();

        /// <summary>
        /// With IsCopy set, the returned model has its identity cleared and keeps the source ID as
        /// CopiedGroupId.
        /// </summary>
        RoleEditModel GetModelForEdit(int? roleId, bool IsCopy);

        void SaveRole(RoleEditModel model);

        void DeleteRole(int? roleId);
        RoleEditModel GetEmptyRoleForEdit();

        /// <summary>
        /// roleID excludes the role being edited, so a role never clashes with its own name.
        /// </summary>
        bool IsRoleNameExists(string roleName, int roleID);
        bool IsAccountsAssignedToRole(int roleId);
        void RefreshRole(RoleEditModel model);
        /// <summary>
        /// Getting the Cognos license details.
        /// </summary>
        /// <returns>Cognos license edit model.</returns>
        CognosLicense GetCognosLicense();

        /// <summary>
        /// Get the administrator Role ID.
        /// </summary>
        /// <returns>Administrator Role ID.</returns>
        int? GetAdministratorRoleID();
    }
}
