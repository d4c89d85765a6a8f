using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A group of the enterprise group trees (locations, corporate units, cost centers, categories) or a role.
    /// </summary>
    public class GroupEx : DatabaseObject
    {
        [Key(true)]
        public int GroupID { get; set; }

        /// <summary>
        /// The group's key in its tree, such as <c>5.1.</c>.
        /// </summary>
        public string GroupExID { get; set; }

        /// <summary>
        /// The tree of the group, an <see cref="EGroupType"/>.
        /// </summary>
        public int GroupTypeID { get; set; }

        public string Path { get; set; }

        public string NameResourceName { get; set; }

        /// <summary>
        /// Whether the group is built in (the root of its tree, or the administrator role).
        /// </summary>
        public bool IsStockLocation { get; set; }

        /// <summary>
        /// Whether the group is a business view rather than a group of its tree.
        /// </summary>
        public bool BusinessView { get; set; }
    }
}
