using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A container image that inventory found, stored as a computer of the image type.
    /// </summary>
    public class ContainerImage : DatabaseObject
    {
        [Key(true)]
        public int ContainerImageID { get; set; }

        public int ImageComplianceComputerID { get; set; }

        public string RepoTags { get; set; }

        public string RepoDigests { get; set; }

        public string Type { get; set; }

        public System.DateTime? CreatedDateNullable { get; set; }
    }
}
