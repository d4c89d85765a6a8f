namespace Welrotec.Web.Data.ViewModels.PointsRuleSets
{
    /// <summary>
    /// A points rule set found by a search for the rule set of a licence.
    /// </summary>
    public class PointsRuleSetSearchModel
    {
        public int PointsRuleSetID { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// The ID of the licence type whose licences use the set.
        /// </summary>
        public int LicenseType { get; set; }
    }
}
