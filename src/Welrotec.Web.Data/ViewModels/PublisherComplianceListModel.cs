/*
 * Carries one publisher's row of compliance figures, keyed by PublisherID, with the same four
 * integer counts as the product row.
 */
namespace Welrotec.Web.Data.ViewModels
{
    public class PublisherComplianceListModel
    {
        public int PublisherID { get; set; }

        public string PublisherName { get; set; }

        public int Entitlements { get; set; }

        public int Consumption { get; set; }

        public int Available { get; set; }

        public int LicensesInBreach { get; set; }
    }
}
