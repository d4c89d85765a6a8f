using System.ComponentModel.DataAnnotations;

namespace Welrotec.Web.Data.ViewModels.Purchases
{
    /// <summary>
    /// A licence linked to a purchase, with the entitlements the purchase gives it.
    /// </summary>
    public class PurchaseLicenseListModel
    {
        [Key]
        public int LicenseID { get; set; }

        public int? EntitlementTransactionID { get; set; }

        public string LicenseName { get; set; }

        public int Entitlement { get; set; }
    }
}
