namespace Welrotec.Web.Data.ViewModels.Cluster
{
    public class HostListModel
    {
    }
}
