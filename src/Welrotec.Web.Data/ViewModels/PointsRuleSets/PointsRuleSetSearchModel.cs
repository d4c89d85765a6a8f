namespace Welrotec.Web.Data.ViewModels.PointsRuleSets
{
    public class PointsRuleSetSearchModel
    {
    }
}
