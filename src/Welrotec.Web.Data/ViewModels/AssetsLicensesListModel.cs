/*
 * Lists a licence with its key, descriptive text and a type held as a bare int.
 */
namespace Welrotec.Web.Data.ViewModels
{
    public class AssetsLicensesListModel
    {
        public int SoftwareLicenseID { get; set; }

        public string Name { get; set; }

        public string Publisher { get; set; }

        public int Type { get; set; }

        public string Version { get; set; }
    }
}
