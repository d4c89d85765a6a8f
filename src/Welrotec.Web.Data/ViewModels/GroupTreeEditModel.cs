using DevExpress.Xpo;

namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// A node of the tree of enterprise groups of one type, as the group editor shows and changes it.
    /// </summary>
    public class GroupTreeEditModel
    {
        public int GroupID { get; set; }

        public int ParentGroupID { get; set; }

        /// <summary>
        /// The GroupExID of the group.
        /// </summary>
        [Key]
        public string TreeKey { get; set; }

        /// <summary>
        /// The GroupExID of the parent group.
        /// </summary>
        public string TreeParentKey { get; set; }

        public string TreeName { get; set; }

        public string Description { get; set; }

        /// <summary>
        /// The names from the root down to the group, joined by "/".
        /// </summary>
        public string TreePath { get; set; }

        /// <summary>
        /// The names from the root down to the group, joined by ":".
        /// </summary>
        public string Path { get; set; }

        /// <summary>
        /// The depth of the node: 1 for a root.
        /// </summary>
        public int TreeLevel { get; set; }

        public int TreeChildCount { get; set; }

        /// <summary>
        /// Whether the row stands for a group that is being added and is not yet saved.
        /// </summary>
        public bool IsAdding { get; set; }

        public bool CanCreate { get; set; }

        public bool CanModify { get; set; }

        public bool CanDelete { get; set; }
    }
}
