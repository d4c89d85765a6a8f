namespace Welrotec.Web.Data.ViewModels.PointsRuleSets
{
    /// <summary>
    /// A points rule set in the list of rule sets.
    /// </summary>
    public class PointsRuleSetListModel
    {
        public int PointsRuleSetID { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// The ID of the licence type whose licences use the set.
        /// </summary>
        public int LicenseType { get; set; }

        /// <summary>
        /// Whether the set is managed by the Application Recognition Library.
        /// </summary>
        public bool IsShared { get; set; }
    }
}
