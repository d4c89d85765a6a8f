namespace Welrotec.Web.Data.ViewModels.Containers
{
    public class ContainerListModel
    {
    }
}
