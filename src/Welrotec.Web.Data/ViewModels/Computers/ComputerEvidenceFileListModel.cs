namespace Welrotec.Web.Data.ViewModels.Computers
{
    /// <summary>
    /// File evidence that inventory found on a computer.
    /// </summary>
    public class ComputerEvidenceFileListModel
    {
        public int FileEvidenceID { get; set; }

        public string FileName { get; set; }

        public string FileVersion { get; set; }
    }
}
