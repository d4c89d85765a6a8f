/*
 * Gathers what creating a licence from a template needs: the application, licence and publisher
 * names, choices for licence type, maintenance, purchase type and purchasing programme, the
 * selected IDs, and the purchases to add.
 */
using Welrotec.Web.Core.Models;

namespace Welrotec.Web.Data.ViewModels
{
    public class LicenseCreateFromTemplateModel
    {
        public string ApplicationName { get; set; }

        public string LicenseName { get; set; }

        public StringWithKey<int> LicenseType { get; set; }

        public StringWithKey<int> Maintenance { get; set; }

        public string PublisherName { get; set; }

        public StringWithKey<int?> PurchaseType { get; set; }

        public Welrotec.Web.Core.Models.StringWithKey<int?> PurchasingProgram { get; set; }

        public int SelectedLicenseModelID { get; set; }

        public string SelectedPurchaseIDs { get; set; }

        public int SelectedSoftwareTitleID { get; set; }

        public int TemplateApplicationID { get; set; }

        /// <summary>
        /// Created empty with the model, so purchases can be recorded without assigning a list
        /// first.
        /// </summary>
        public ListChanges<string, LicensePurchaseEditModel> Purchases { get; set; } = new ListChanges<string, LicensePurchaseEditModel>();
    }
}
