namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// A node of the tree of enterprise groups that a search shows.
    /// </summary>
    public class GroupTreeModel
    {
        public int GroupID { get; set; }

        /// <summary>
        /// The GroupExID of the group.
        /// </summary>
        public string TreeKey { get; set; }

        /// <summary>
        /// The GroupExID of the parent group.
        /// </summary>
        public string TreeParentKey { get; set; }

        public string TreeName { get; set; }

        public string TreePath { get; set; }

        /// <summary>
        /// The depth of the node: 1 for a root.
        /// </summary>
        public int TreeLevel { get; set; }

        public int TreeChildCount { get; set; }
    }
}
