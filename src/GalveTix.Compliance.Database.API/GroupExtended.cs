namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A group with its tree and path; as a change to a member's groups, one to add or to remove.
    /// </summary>
    public class GroupExtended
    {
        public int GroupID { get; set; }

        /// <summary>
        /// The name of the group.
        /// </summary>
        public string GroupCN { get; set; }

        public EGroupType GroupType { get; set; }

        public string Path { get; set; }

        /// <summary>
        /// Whether the member is to be removed from the group, rather than added to it.
        /// </summary>

        public string GroupExID { get; set; }

        public bool IsBusinessView { get; set; }

        public bool Remove { get; set; }
    }
}
