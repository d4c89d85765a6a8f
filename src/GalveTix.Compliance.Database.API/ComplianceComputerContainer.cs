using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The image (a computer of the image type) that a container, as inventory found it, was started from.
    /// </summary>
    public class ComplianceComputerContainer : DatabaseObject
    {
        [Key]
        public int ContainerComplianceComputerID { get; set; }

        public int ImageComplianceComputerID { get; set; }
    }
}
