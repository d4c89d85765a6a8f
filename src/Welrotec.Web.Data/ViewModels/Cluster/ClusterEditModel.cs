namespace Welrotec.Web.Data.ViewModels.Cluster
{
    public class ClusterEditModel
    {
    }
}
