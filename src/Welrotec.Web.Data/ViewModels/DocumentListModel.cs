/*
 * Holds one attached document as a list row: its name, description, type, file type, size, date
 * and user.
 */
using System;

namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// A document attached to an object.
    /// </summary>
    public class DocumentListModel
    {
        public int DocumentID { get; set; }

        public string Name { get; set; }

        public string DocumentDescription { get; set; }

        public int DocumentTypeID { get; set; }

        public string FileType { get; set; }

        public int? DocumentSize { get; set; }

        /// <summary>
        /// Nullable here, unlike the date of a history row.
        /// </summary>
        public DateTime? DocumentDate { get; set; }

        public string User { get; set; }
    }
}
