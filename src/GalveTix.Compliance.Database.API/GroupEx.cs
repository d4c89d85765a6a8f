using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// An enterprise group: a location, corporate unit, cost center, category or role, a node in the tree of its type.

    /// A group of the enterprise group trees (locations, corporate units, cost centers, categories) or a role.
    /// </summary>
    public class GroupEx : DatabaseObject
    {
        public GroupEx()
        {
        }

        /// <summary>
        /// A group given by its ID; -1 stands for no group.
        /// </summary>
        public GroupEx(int groupID)
        {
            GroupID = groupID;
        }

        /// <summary>
        /// A group given by its GroupExID.
        /// </summary>
        public GroupEx(string groupExID)
        {
            GroupExID = groupExID;
        }

        [Key(true)]
        public int GroupID { get; set; }

        /// <summary>
        /// The key of the node in its tree: its parent's key followed by its number and a dot, such as "1.4.".
        /// </summary>
        public string GroupExID { get; set; }

        public string ParentGroupExID { get; set; }

        public int GroupTypeID { get; set; }

        /// <summary>
        /// The name of the group.
        /// </summary>
        public string GroupCN { get; set; }

        public string Comments { get; set; }

        /// <summary>
        /// The names of the groups from the root down to this one, joined by ":".
        /// </summary>
        public string Path { get; set; }

        /// <summary>
        /// The names of the groups from the root down to this one, joined by "/".
        /// </summary>
        public string TreePath { get; set; }

        /// <summary>
        /// The region of a location.
        /// </summary>
        public int? RegionID { get; set; }

        public string NameResourceName { get; set; }

        /// <summary>
        /// Whether the group is built in: the administrator role.
        /// </summary>
        public bool IsStockLocation { get; set; }

        /// <summary>
        /// Whether the group is a business view rather than a group of its tree.
        /// </summary>
        public bool BusinessView { get; set; }
    }
}
