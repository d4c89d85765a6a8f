namespace Welrotec.Web.Data.ViewModels.Containers
{
    /// <summary>
    /// A row of the containers grid: a container and the container it runs in.
    /// </summary>
    public class ContainerListModel
    {
        public int ContainerID { get; set; }

        public string Name { get; set; }

        public int? ParentContainerID { get; set; }

        public bool HasChildren { get; set; }
    }
}
