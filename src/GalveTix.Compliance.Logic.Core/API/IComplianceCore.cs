using GalveTix.Compliance.Database.API;

namespace GalveTix.Compliance.Logic.Core.API
{
    /// <summary>
    /// The core compliance logic, for the calls that the web logic does not hold itself.
    /// </summary>
    public interface IComplianceCore
    {
        /// <summary>
        /// The rights that the role holds.
        /// </summary>
        RightInfoCollection RightsGetAllByGroup(int groupID);

        /// <summary>
        /// Replaces the rights of the role with those given.
        /// </summary>
        void RightsSaveAllByGroup(int groupID, RightInfoCollection rights);

        /// <summary>
        /// The rights of the signed-in operator, through all its roles.
        /// </summary>
        RightInfoCollection RightsGetAllForCurrentOperator(bool includeDenied);

        /// <summary>
        /// The roles whose rights are limited to the group or to groups beneath it.
        /// </summary>
        GroupExtendedCollection GroupGetAllRolesInEnterpriseScopeFilterByGroupID(int groupID);

        /// <summary>
        /// Deletes the group (or role) with its memberships.
        /// </summary>
        void GroupDelete(int groupID);
    }
}
