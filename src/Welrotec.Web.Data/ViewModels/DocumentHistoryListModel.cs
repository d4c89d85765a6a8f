/*
 * Holds one former version of a document as a list row, linked to the current document by
 * DocumentID, with its name, size, date and user.
 */
using System;

namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// A former version of a document.
    /// </summary>
    public class DocumentHistoryListModel
    {
        public int DocumentHistoryID { get; set; }

        public int DocumentID { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// Nullable, so a version may have no size.
        /// </summary>
        public int? DocumentSize { get; set; }

        public DateTime DocumentDate { get; set; }

        public string User { get; set; }
    }
}
