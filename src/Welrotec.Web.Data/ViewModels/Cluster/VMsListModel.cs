namespace Welrotec.Web.Data.ViewModels.Cluster
{
    public class VMsListModel
    {
    }
}
