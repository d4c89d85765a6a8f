namespace Welrotec.Web.Data.ViewModels.PointsRuleSets
{
    /// <summary>
    /// Where a points rule set comes from.
    /// </summary>
    public enum PointsRuleSetState
    {
        Custom = 0,
        Shared = 1
    }
}
