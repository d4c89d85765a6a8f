namespace Welrotec.Web.Data.Resources.PointsRuleSets
{
    /// <summary>
    /// The texts of the points rule set list.
    /// </summary>
    public static class PointsRuleSetListModel
    {
        /// <summary>
        /// The name under which the Oracle Processor licence type is offered for points rule sets.
        /// </summary>
        public static string OracleProcessorLicenseTypeName
        {
            get { return "Oracle Processor Core Factor"; }
        }
    }
}
