namespace GalveTix.Compliance.Logic.Core.API
{
    /// <summary>
    /// The properties of a file evidence, as the core logic loads and saves them.
    /// </summary>
    public class FileEvidencePropertyAdapter
    {
        public int FileEvidenceID { get; set; }

        public string FileName { get; set; }

        public string FileVersion { get; set; }

        public string Company { get; set; }

        public string Description { get; set; }

        public long? FileSize { get; set; }

        public string ProductName { get; set; }

        public string ProductVersion { get; set; }

        /// <summary>
        /// The file's language as its LCID; null for no specific language.
        /// </summary>
        public string Language { get; set; }

        public string FilePath { get; set; }
    }
}
