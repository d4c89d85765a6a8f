/*
 * Holds one list row: an application key and its full name.
 */
namespace Welrotec.Web.Data.ViewModels
{
    public class ApplicationSoftwareTitleRemovedbyListModel
    {
        public int SoftwareTitleID { get; set; }

        public string FullName { get; set; }
    }
}
