/*
 * An application a report search offers: its software title ID and full name.
 */
namespace Welrotec.Web.Data.ViewModels.Reports
{
    public class ApplicationSearchModel
    {
        public int SoftwareTitleID { get; set; }

        public string FullName { get; set; }
    }
}
