namespace Welrotec.Web.Data.ViewModels.Reports
{
    public class SaaSUsageSummaryModel
    {
        /// <summary>
        /// The row's level in the summary's tree: 1 for the top.
        /// </summary>
        public int TreeLevel { get; set; }

        /// <summary>
        /// The row's key in the tree.
        /// </summary>
        public string TreeKey { get; set; }

        /// <summary>
        /// The key of the row's parent, or null for a row at the top.
        /// </summary>
        public string TreeParentKey { get; set; }

        public string Name { get; set; }
    }
}
