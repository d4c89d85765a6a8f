using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// A role, as edited.
    /// </summary>
    public class RoleEditModel
    {
        [Key]
        public int RoleID { get; set; }

        public string RoleName { get; set; }

        public string Description { get; set; }

        public bool IsBuiltIn { get; set; }

        public int CopiedGroupId { get; set; }

        public List<AccessRight> RoleAccessRights { get; set; }

        /// <summary>
        /// The groups to whose members the role's rights are limited.
        /// </summary>
        public RoleOwnershipModel Ownership { get; set; } = new RoleOwnershipModel();
    }
}
