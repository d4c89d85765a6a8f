namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// An enterprise group with its extended details.
    /// </summary>
    public class GroupExtended
    {
        public int GroupID { get; set; }

        /// <summary>
        /// The name of the group.
        /// </summary>
        public string GroupCN { get; set; }
    }
}
