/*
 * Pairs an application key with a licence key that may be null.
 */
namespace Welrotec.Web.Data.ViewModels
{
    public class ApplicationListModel
    {
        public int? ApplicationLicenseKey { get; set; }

        public int SoftwareTitleID { get; set; }
    }
}
