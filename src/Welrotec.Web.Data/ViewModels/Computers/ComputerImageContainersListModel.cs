/*
 * Row linking a container to the image it was started from and, where present, to its host.
 */
namespace Welrotec.Web.Data.ViewModels.Computers
{
    /// <summary>
    /// A container started from an image.
    /// </summary>
    public class ComputerImageContainersListModel
    {
        public int ComplianceComputerID { get; set; }

        public int ImageComplianceComputerID { get; set; }

        public string ContainerName { get; set; }

        /// <summary>
        /// Nullable, so a container can have no host.
        /// </summary>
        public int? HostComplianceComputerID { get; set; }

        public string HostName { get; set; }
    }
}
