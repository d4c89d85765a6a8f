namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// A kind of validation issue found in the inventory that a data feed imported, and how often it was found.
    /// </summary>
    public class DataFeedValidationIssueModel
    {
        public string Issue { get; set; }

        /// <summary>
        /// How many times the issue text above was found.
        /// </summary>
        public int IssueCount { get; set; }
    }
}
