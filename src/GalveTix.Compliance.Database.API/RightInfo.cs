namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A right of a role or an operator: an action on a resource, granted or denied, within the scope of a group.
    /// </summary>
    public class RightInfo
    {
        public RightInfo()
        {
        }

        public RightInfo(string resourceName, string action)
        {
            ResourceName = resourceName;
            Action = action;
        }

        public RightInfo(int roleID, string resourceName, string action, bool isDenied)
            : this(resourceName, action)
        {
            RoleID = roleID;
            RoleIDSpecified = true;
            IsDenied = isDenied;
        }

        public RightInfo(int roleID, string resourceName, string action, bool isDenied, int scopeGroupID)
            : this(roleID, resourceName, action, isDenied)
        {
            ScopeGroupID = scopeGroupID;
            ScopeGroupIDSpecified = true;
        }

        public string ResourceName { get; set; }

        public string Action { get; set; }

        public string RightName
        {
            get { return ResourceName + "_" + Action; }
        }

        public bool IsDenied { get; set; }

        /// <summary>
        /// The role that holds the right.
        /// </summary>
        public int RoleID { get; set; }

        public bool RoleIDSpecified { get; set; }

        /// <summary>
        /// The group within which the right holds.
        /// </summary>
        public int ScopeGroupID { get; set; }

        public bool ScopeGroupIDSpecified { get; set; }
    }
}
