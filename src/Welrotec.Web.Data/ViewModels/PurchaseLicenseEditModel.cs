namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// A licence linked to a purchase, with the entitlements that the purchase gives it, as the purchase's edit page changes it.
    /// </summary>
    public class PurchaseLicenseEditModel
    {
        public int? LicenseID { get; set; }

        public int? EntitlementTransactionID { get; set; }

        public bool EntitlementTransactionIDSpecified
        {
            get { return EntitlementTransactionID.HasValue; }
        }

        public int? Entitlement { get; set; }

        public bool EntitlementSpecified
        {
            get { return Entitlement.HasValue; }
        }

        public int EntitlementTransactionStateID { get; set; }

        /// <summary>
        /// Whether the edit changed the state of the licence's entitlement transaction.
        /// </summary>
        public bool HasEntitlementTransactionStateIDChanged { get; set; }

        public int? AdjustmentDefault { get; set; }

        public bool AdjustmentDefaultSpecified
        {
            get { return AdjustmentDefault.HasValue; }
        }
    }
}
