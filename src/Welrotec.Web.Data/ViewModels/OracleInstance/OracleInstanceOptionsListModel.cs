namespace Welrotec.Web.Data.ViewModels.OracleInstance
{
    /// <summary>
    /// An option of an Oracle instance in its grid.
    /// </summary>
    public class OracleInstanceOptionsListModel
    {
        public int Id { get; set; }

        public int SoftwareTitleId { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// Whether inventory found the option's features used.
        /// </summary>
        public bool UsedInInventory { get; set; }

        /// <summary>
        /// The operator's decision: 1 used, 0 not used; null where the inventory decides.
        /// </summary>
        public int? Usage { get; set; }

        public bool IsUsed { get; set; }
    }
}
