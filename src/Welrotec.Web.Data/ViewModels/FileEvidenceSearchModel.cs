using System.ComponentModel.DataAnnotations;

namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// A file evidence as the evidence search finds it.
    /// </summary>
    public class FileEvidenceSearchModel
    {
        [Key]
        public int FileEvidenceID { get; set; }

        public string FileName { get; set; }

        public string FileVersion { get; set; }

        public string Company { get; set; }

        public string Description { get; set; }
    }
}
