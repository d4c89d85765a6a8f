using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A right that a role holds: an action on a resource, granted or denied, within the scope of a group
    /// where one is given.
    /// </summary>
    public class RoleRight : DatabaseObject
    {
        [Key(true)]
        public int RoleRightID { get; set; }

        /// <summary>
        /// The role (GroupEx.GroupID) that holds the right.
        /// </summary>
        public int GroupID { get; set; }

        public string ResourceName { get; set; }

        public string Action { get; set; }

        public bool IsDenied { get; set; }

        /// <summary>
        /// The group within which the right holds; null where it holds in the whole enterprise.
        /// </summary>
        public int? ScopeGroupID { get; set; }
    }
}
