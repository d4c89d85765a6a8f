namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// A file that the inventory manager found on a computer.
    /// </summary>
    public class DeviceEvidenceFileListModel
    {
        public int ComputerId { get; set; }

        public string FileName { get; set; }

        public string Path { get; set; }

        public string Version { get; set; }
    }
}
