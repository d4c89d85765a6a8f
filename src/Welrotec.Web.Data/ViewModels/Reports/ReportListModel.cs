/*
 * A report as the report list shows it: its title, folder, access type and saved-search link, and
 * whether it may be deleted.
 */
namespace Welrotec.Web.Data.ViewModels.Reports
{
    public class ReportListModel
    {
        /// <summary>
        /// The report's ID.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Key]
        public int Id { get; set; }

        public string Title { get; set; }

        public bool CanDelete { get; set; }

        public int FolderID { get; set; }

        /// <summary>
        /// The folder's path, for showing; FolderID is what identifies the folder.
        /// </summary>
        public string FolderPath { get; set; }

        public int RestrictedAccessTypeID { get; set; }

        public string SavedSearchLink { get; set; }

        public int SystemId { get; set; }
    }
}
