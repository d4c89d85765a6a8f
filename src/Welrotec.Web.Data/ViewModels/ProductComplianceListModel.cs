/*
 * Carries one product's row of licence compliance figures: entitlements, consumption, available
 * and licences in breach, each an integer.
 */
namespace Welrotec.Web.Data.ViewModels
{
    public class ProductComplianceListModel
    {
        public int SoftwareTitleProductID { get; set; }

        public string ProductName { get; set; }

        public int Entitlements { get; set; }

        public int Consumption { get; set; }

        public int Available { get; set; }

        public int LicensesInBreach { get; set; }
    }
}
