using System.ComponentModel.DataAnnotations;

namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// A file evidence as the file evidence lists show it.
    /// </summary>
    public class FileEvidenceListModel
    {
        [Key]
        public int FileEvidenceId { get; set; }

        public string Name { get; set; }

        public string Version { get; set; }

        public string Company { get; set; }

        public string Description { get; set; }

        public long? Size { get; set; }

        /// <summary>
        /// Whether inventory has found the evidence.
        /// </summary>
        public bool Active { get; set; }

        /// <summary>
        /// Whether the operator has set the evidence aside.
        /// </summary>
        public bool Ignored { get; set; }

        /// <summary>
        /// Whether the evidence is linked to an application.
        /// </summary>
        public bool Assigned { get; set; }

        /// <summary>
        /// The number of computers on which inventory found the evidence.
        /// </summary>
        public int Matches { get; set; }

        public CustomSource CustomSource { get; set; }

        /// <summary>
        /// 1 where inventory has found the evidence (discovered), 2 where not (inactive).
        /// </summary>
        public int StatusId { get; set; }
    }
}
