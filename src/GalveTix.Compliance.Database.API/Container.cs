using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A container (such as a Docker container), inside the container or host it runs in.
    /// </summary>
    public class Container : DatabaseObject
    {
        [Key(true)]
        public int ContainerID { get; set; }

        public string Name { get; set; }

        public int? ParentContainerID { get; set; }
    }
}
