namespace Welrotec.Web.Data.ViewModels.PointsRuleSets
{
    /// <summary>
    /// A licence that uses a points rule set.
    /// </summary>
    public class PointsRuleSetLicense
    {
        public int LicenseID { get; set; }

        public string LicenseName { get; set; }

        public int PointsRuleSetID { get; set; }
    }
}
