/*
 * A report folder as a node of the folder tree, keyed by its ID.
 */
namespace Welrotec.Web.Data.ViewModels.Reports
{
    public class ReportFolderTreeModel
    {
        /// <summary>
        /// The folder's ID.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Key]
        public int Id { get; set; }

        /// <summary>
        /// The ID of the folder above it in the tree.
        /// </summary>
        public int ParentId { get; set; }

        public string TreeName { get; set; }
    }
}
