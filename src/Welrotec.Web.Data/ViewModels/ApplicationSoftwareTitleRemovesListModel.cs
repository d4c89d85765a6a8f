/*
 * One row of a list, giving an application's key and full name.
 */
namespace Welrotec.Web.Data.ViewModels
{
    public class ApplicationSoftwareTitleRemovesListModel
    {
        public int SoftwareTitleID { get; set; }

        public string FullName { get; set; }
    }
}
