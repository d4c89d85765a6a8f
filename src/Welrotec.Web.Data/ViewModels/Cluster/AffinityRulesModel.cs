namespace Welrotec.Web.Data.ViewModels.Cluster
{
    public class AffinityRulesModel
    {
    }
}
